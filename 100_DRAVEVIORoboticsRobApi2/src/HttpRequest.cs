using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobApi2
{
	/// <summary>
	/// Describes one request: a URL plus either a raw entity or form parameters.
	/// </summary>
	public class HttpRequest
	{
		private string url;
		private object entity;
		private List<KeyValuePair<string, string >> nvPair;

		public HttpRequest(string url)
		{
			this.url = url;
		}

		/// <summary>
		/// Gets uri
		/// </summary>
		/// <returns></returns>
		public string GetURI()
		{
			return url;
		}

		/// <summary>
		/// Sets content 
		/// </summary>
		/// <param name="entity"></param>
		public void SetEntity(object entity)
		{
			this.entity = entity;
		}

		public object GetEntity()
		{
			// Once any parameter has been added, the form string replaces whatever entity was set.
			if (nvPair != null)
			{
				return ToFormData();
			}
			return entity;
		}

		/// <summary>
		/// Joins the escaped pairs, e.g. ("a b","1") and ("c","2") give "a%20b=1&amp;c=2"; with no
		/// pairs it gives an empty string.
		/// </summary>
		private object ToFormData()
		{

			List<string> urlLocal = new List<string>();
			if (nvPair != null && nvPair.Count > 0)
			{
				foreach (KeyValuePair<string, string> pair in nvPair)
				{
					// A null parameter value makes EscapeDataString throw.
					urlLocal.Add(string.Format("{0}={1}", Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value)));
				}
			}
			return string.Join("&", urlLocal);
		}

		public void AddParameter(string name , string value)
		{
			if(nvPair == null)
			{
				nvPair = new List<KeyValuePair<string, string>>();
			}
			// Duplicate names are kept and sent in the order they were added.
			nvPair.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>
		/// Info to string, url + content
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("url:{0}, '{1}'", GetURI(), ToFormData());
		}
	}
}
