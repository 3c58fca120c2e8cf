/*
 * Holds a Url for derived types. The string constructor parses it with Url.Create, the
 * parameterless constructor leaves it null, and the virtual property reads or replaces it.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal abstract class UrlBoundObject : IUrlBoundObject
	{
		private Url	_url	=	null;

		protected UrlBoundObject(string url) : this(Url.Create(url))
		{
		}

		protected UrlBoundObject()
		{
			_url = null;
		}

		protected UrlBoundObject(Url url)
		{
			_url = url;
		}

		public virtual Url Url {
			get { return _url;}
			set { _url = value;}
		}
	}
}
