/*
 * Wraps one cavity resource and reads its properties on every get, so values always reflect the
 * wrapped resource. A missing or non-numeric integer property yields -1, and a missing text
 * property yields an empty string.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	public class CavityItem
	{
		private Resource _resource;

		public CavityItem(Resource resource)
		{
			_resource = resource;
		}

		public int No
		{
			get
			{
				var rse = _resource.GetResourceProperty("no");
				// A value of "7" gives 7, while "x" or an absent "no" property gives -1; Material
				// and Cleaned follow the same rule.
				if (rse != null && int.TryParse(rse.Value, out int no))
				{
					return no;
				}
				return -1;
			}
		}
		public string Name
		{
			get
			{
				var rse = _resource.GetResourceProperty("name");
				if (rse != null)
				{
					return rse.Value;
				}
				return string.Empty;
			}
		}
		public int Material
		{
			get
			{
				var rse = _resource.GetResourceProperty("material");
				if (rse != null && int.TryParse(rse.Value, out int no))
				{
					return no;
				}
				return -1;
			}
		}
		public int Cleaned
		{
			get
			{
				var rse = _resource.GetResourceProperty("cleaned");
				if (rse != null && int.TryParse(rse.Value, out int no))
				{
					return no;
				}
				return -1;
			}
		}
		public string Sequence
		{
			get
			{
				var rse = _resource.GetResourceProperty("sequence");
				if (rse != null)
				{
					return rse.Value;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Each placeholder calls a getter, so one ToString performs five property lookups on the
		/// resource.
		/// </summary>
		public override string ToString()
		{
			return $"item:[ no:{No}, name:{Name}, material:{Material}, cleaned:{Cleaned}, sequence:{Sequence} ]";
		}
	}
}
