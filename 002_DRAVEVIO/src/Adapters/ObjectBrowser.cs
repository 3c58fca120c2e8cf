/*
 * Lists the child objects under a Url on a controller, through the connection for the controller
 * named in Url segment 1. The controller segment is cut from the path before the query is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics;
using RobotStudio.Services.RobApi;
using DRAVEVIO.Robotics.Internal;

namespace Adapters
{
    [CLSCompliant(false)]
    public class ObjectBrowser : Adapter, IObjectBrowserAdapter, IDisposable
    {
        private RobControllerConnection _robControllerConnection;

        public ObjectBrowser(Url url)
            : base(url)
        {
            _url = url;
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

        #region Interface

        public void Dispose() { }

        public virtual List<string> GetChildren()
        {
            try
            {
                //we need to remove also the controller from url, only its first occurrence
                string url = _url.ToString();
                // Removes the first '/' together with segment 1. For "a/b/c/d", IndexOf gives 1
                // and "b" has length 1, so two characters are removed and "a/c/d" remains.
                var children = _robControllerConnection.GetChildren(url.Remove(url.IndexOf('/'), url.Split('/')[1].Length + 1)).Result;
                RobObjectInfoFactory factory = new RobObjectInfoFactory();
                for (int i = 0; i < children.Length; i++)
                    factory.AddRobObjectInfo(children[i]);

                return factory.ToList();
            }
            catch (Exception e)
            {
                // Falls back to the outer exception when there is no inner one. For example, a Url
                // with no '/' makes Remove throw directly, outside any task.
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
        }

        #endregion
    }
}
