/*
 * Holds at most one object per service type, looked up through IServiceProvider.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
    using System;
    using System.Collections.Generic;

    public class ServiceContainer : IServiceProvider
    {
        private Dictionary<Type, object> m_Services = new Dictionary<Type, object>();

        public void AddService<T>(T service)
        {
            // The key is the compile-time T, and a repeat AddService for the same T is silently
            // ignored, so the first registration wins.
            if (!this.m_Services.ContainsKey(typeof(T)))
            {
                this.m_Services.Add(typeof(T), service);
            }
        }

        public object GetService(Type serviceType)
        {
            object service;
            // An unregistered type leaves service null, so callers get null rather than an
            // exception.
            this.m_Services.TryGetValue(serviceType, out service);
            return service;
        }
    }
}
