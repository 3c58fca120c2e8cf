using System;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer
{
    /// <summary>
    /// Lets the forms designer open a class derived from the abstract <typeparamref name="TAbstract"/>
    /// by creating the concrete <typeparamref name="TBase"/> in its place.
    /// </summary>
    public class ConcreteClassProvider<TAbstract, TBase> : TypeDescriptionProvider
    {
        public ConcreteClassProvider()
            : base(TypeDescriptor.GetProvider(typeof(TAbstract)))
        {
        }

        public override Type GetReflectionType(Type objectType, object instance)
        {
            if (objectType == typeof(TAbstract))
            {
                return typeof(TBase);
            }
            return base.GetReflectionType(objectType, instance);
        }

        public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
        {
            if (objectType == typeof(TAbstract))
            {
                objectType = typeof(TBase);
            }
            return base.CreateInstance(provider, objectType, argTypes, args);
        }
    }
}
