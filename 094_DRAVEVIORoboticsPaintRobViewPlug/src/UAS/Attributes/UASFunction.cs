using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes
{
    /// <summary>
    /// Declares a UAS function of a plug-in; the loader adds it to the plug-in's UAS product.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class UASFunction : Attribute
    {
        public UASFunction(string name, string description)
            : this(name, description, FunctionType.Show)
        {
        }

        public UASFunction(string name, string description, FunctionType functionType)
        {
            Name = name;
            Description = description;
            FunctionType = functionType;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public FunctionType FunctionType { get; private set; }
    }
}
