using System;
using System.IO;
using System.Resources;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Internal;
using RobotException = RobotStudio.Services.RobApi.RobApiException;

namespace Adapters
{
	/// <summary>
	/// Summary description for Data.
	/// </summary>
	[CLSCompliant(false)]
	public class Data : Adapter, IDataAdapter, IDisposable
    {
        private RobotStudio.Services.RobApi.RobControllerConnection _robControllerConnection;

        /// <summary>
		/// Data Constructor. Inherits from Adapter
		/// </summary>
		/// <param name="url"></param>
		public Data(Url url)
			: base (url)
		{
            // The connection key is the second '/' segment of the URL, e.g.
            // "x/ctrl1/T_ROB1/mod/var" gives "ctrl1".
            _url = url;
			_robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
		}

        /// <summary>
		/// Reads a value of a Symbol in the RAPID program of the connected controller.
        /// </summary>
		/// <returns>
        /// The Symbol value.
        /// </returns>
		public virtual string Get()
        {
            string sVal;
            try
            {
                // The symbol path is the URL with "/<controller segment>" removed, e.g.
                // "x/ctrl1/T_ROB1/mod/var" becomes "x/T_ROB1/mod/var". Only the first
                // occurrence is removed.
                sVal = _robControllerConnection.RobData.GetValue(SymbolPath(_url.ToString())).Result;
                return sVal;
            }
            catch (System.Exception e)
            {
                // Only the inner exception's HResult is passed on, so an exception with no inner
                // exception causes a NullReferenceException here.
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

		/// <summary>
		/// Writes a value to a Symbol in the RAPID program of the connected controller.
		/// </summary>
		/// <param name="value">The new value for the Symbol</param>
		public virtual void Set(string value)
        {
            try
            {
                // Wait blocks the calling thread until the controller has accepted the write.
                _robControllerConnection.RobData.SetValue(SymbolPath(_url.ToString()), value).Wait();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

		/// <summary>
		/// Subscribes an event (ValueChanged) for a RAPID Symbol.
		/// </summary>
		/// <param name="fullSymbolUrl">The full Url of the Symbol</param>
		/// <param name="sender">The one who subscribes</param>
		/// <param name="handler">The callback delegate</param>
		/// <param name="priority">The event priority</param>
		public uint Subscribe(Url fullSymbolUrl, object sender, System.EventHandler handler, bool priority)
        {
            try
            {
                // The symbol path comes from the given URL, not from this adapter's URL, and the
                // controller segment is removed the same way as in Get.
                return _robControllerConnection.RobData.SubscribeOnValueChange(SymbolPath(fullSymbolUrl.ToString()), priority, new Action<string>(delegate(string value)
                    {
                        // The new value is dropped, so handlers must call Get to read it.
                        handler(sender, new EventArgs());
                    })).Result;
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }

        }

        private static string SymbolPath(string url)
        {
            string segment = "/" + url.Split('/')[1];
            int index = url.IndexOf(segment, StringComparison.Ordinal);
            return url.Remove(index, segment.Length);
        }
	}
}
