namespace DRAVEVIO.Robotics.Controllers
{
    #region

    using System;

    using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
    using DRAVEVIO.Robotics.Controllers.Discovery;
    using DRAVEVIO.Robotics.Controllers.Properties;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using RobotStudio.Services.RobApi;

    #endregion

    /// <summary>
    /// Represents mastership on a single controller resource.
    /// </summary>
    public sealed class Mastership : IMastershipResource, IDisposable
    {
        /// <summary>
        /// Requests mastership of the given resource.
        /// </summary>
        /// <param name="resourceCtrl">the resource to request mastership of.</param>
        /// <returns>A new mastership instance. Throws an exception if mastership already is in place or
        /// if the resource doesn't exist.</returns>
        public static Mastership Request(IMastershipResourceController resourceCtrl)
        {
            return RequestPrivate(resourceCtrl);
        }

        /// <summary>
        /// Request mastership of the given resource.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Since we want to disallow multiple clients to be master, this methods fails if there already exist a master.
        /// </para>
        /// <para>
        /// The method is obsolete. Use the method taking IMastershipResourceController, Request(IMastershipResourceController), instead, 
        /// to ensure that subscriptions are in place for all resources that subsequently are used. This will open up for mastership of multiple resources.
        /// </para>
        /// <para> The types that implement IMastershipResource will likely implement another interface, IMastershipResourceController, which will
        /// hold the subscriptions for events for that resource. The proper course out would then be to request mastership of all these resources
        /// in order to ensure that you always get complete subscriptions for the resources you use.
        /// </para>
        /// </remarks>
        /// <param name="resource">the resource to request mastership of.</param>
        /// <returns>A new mastership instance. Throws an exception if mastership already is in place or
        /// if the resource doesn't exist.</returns>
        [Obsolete("Use Request(IMastershipResourceController), which requests mastership for all resources")]
        public static Mastership Request(IMastershipResource resource)
        {
            return RequestPrivate(resource);
        }

        /// <summary>
        /// RobotWare 7 resources are redirected to the controller-level resource, which covers all
        /// synchronized domains. Mastership already held there is wrapped as it is instead of being
        /// requested again.
        /// </summary>
        private static Mastership RequestPrivate(IMastershipResource resource)
        {
            if (resource != null && resource.IsRobotWare7)
            {
                var rapidDomain = resource as Rapid;
                if (rapidDomain != null)
                {
                    // If it is the RAPID interface, get the Controller interface instead, since this is aware of all Synchronization interfaces
                    resource = rapidDomain.Controller;
                }
                else
                {
                    var configurationDatabase = resource as ConfigurationDatabase;
                    if (configurationDatabase != null)
                    {
                        // If it is the Configuration interface, get the Controller interface instead, since this is aware of all Synchronization interfaces
                        resource = configurationDatabase.Controller;
                    }
                }

                // Mastership already held is adopted without a new request. Otherwise control
                // falls through to the plain request path.
                if (resource.IsMaster)
                {
                    return new Mastership(resource);
                }
            }

            // Default to supposing we're talking to RW6.
            if (resource != null && !resource.IsMaster)
            {
                resource.Request();
                return new Mastership(resource);
            }

            throw new InvalidOperationException(Resources.MastershipAlreadyHeld);
        }

		/// <summary>
        /// Ensure the mastership of a certain resource to this client.
        /// </summary>
        /// <param name="resource">the resource to ensure the mastership of.</param>
        /// <returns>Returns the new mastership instance.</returns>
        public static Mastership Ensure(IMastershipResource resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            // Ensure takes mastership by force and does not check whether it is already held.
            resource.Ensure();
            return new Mastership(resource);
        }

        private Boolean _disposed;

        private IMastershipResource _resource;

        /// <summary>
        /// Instances come only from the static Request and Ensure methods, so the wrapped resource
        /// is never null.
        /// </summary>
        private Mastership(IMastershipResource resource)
        {
            _resource = resource;
        }

        /// <summary>
        /// Indicates whether the current client (this instance) has the mastership or not.
        /// </summary>
        public Boolean IsMaster
        {
            get { return _resource.IsMaster; }
        }

        /// <summary>
        /// Gets a value indicating whether the mastership is for a controller that has RobotWare 7.
        /// </summary>
        public Boolean IsRobotWare7
        {
            get { return _resource.IsRobotWare7; }
        }

        /// <summary>
        /// Indicates whether the mastership is released when the instance gets disposed.
        /// </summary>
        public Boolean ReleaseOnDispose
        {
            get { return _releaseOnDispose; }

            set { _releaseOnDispose = value; }
        }

        /// <summary>
        /// The default is true, so disposing releases mastership unless the caller opts out.
        /// </summary>
        private Boolean _releaseOnDispose = true;

        #region IDisposable Members

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                // The disposed flag is set before release, so if release is slow or fails the
                // finalizer does not release a second time.
                GC.SuppressFinalize(this);
                _disposed = true;

                if (_releaseOnDispose)
                {
                    ReleaseInternal();
                }
            }
            else
            {
                // A second Dispose throws instead of doing nothing.
                throw new ObjectDisposedException(Resources.ObjectDisposed);
            }
        }

        #endregion

        #region IMastershipResource Members

        /// <summary>
        /// Releases the mastership over the resource. 
        /// </summary>
        public void Release()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(Resources.ObjectDisposed);
            }

            ReleaseInternal();
        }

        /// <summary>
        /// Request mastership of the given resource.
        /// </summary>
        /// <remarks>
        /// Since we want to disallow multiple clients to be master, this methods fails if there already exist a master.
        /// </remarks>
        public void Request()
        {
            if (_resource.IsMaster)
            {
                throw new InvalidOperationException(Resources.MastershipAlreadyHeld);
            }

            _resource.Request();
        }

        /// <summary>
        /// Ensure the mastership of the given resource.
        /// </summary>
        /// <remarks>
        /// One client is forcefully chosen to be the master. This unconditionally releases any
        /// current master.
        /// </remarks>
        public void Ensure()
        {
            if (_resource.IsMaster)
            {
                throw new InvalidOperationException(Resources.MastershipAlreadyHeld);
            }

            _resource.Ensure();
        }
        #endregion

        /// <summary>
        /// Occurs when the mastership of the current domain changes.
        /// </summary>
        [Obsolete("Use Controller.Rapid.MastershipChanged or Controller.Configuration.MastershipChanged instead.")]
        public event EventHandler<MastershipChangedEventArgs> MastershipChanged
        {
            add { _resource.MastershipChanged += value; }
            remove { _resource.MastershipChanged -= value; }
        }

        private void ReleaseInternal()
        {
            // Release failures are traced and swallowed, because this runs from Dispose and from
            // the finalizer, where an exception must not escape.
            try
            {
                _resource.Release();
            }
            catch (Exception e)
            {
                CapiDebug.TraceException(e, "[Mastership.ReleaseInternal]");
            }
        }

        /// <summary>
        /// Releases the mastership if the instance was not disposed.
        /// </summary>
        ~Mastership()
        {
            // It is actually unusual to put a destructor in Mastership, 
            // since Mastership has an explicit Dispose method, that is generally 
            // the basis for IDisposable implementations without finalizers. 
            // It is here to guarantee that the release operation is completed,
            // since one may forget to dispose, and thus not release the mastership.
            if (!_disposed)
            {
                ReleaseInternal();
            }
        }
    }
}
