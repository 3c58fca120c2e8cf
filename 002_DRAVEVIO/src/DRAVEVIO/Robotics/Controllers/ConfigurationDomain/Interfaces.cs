using System;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
    /// <summary>
    /// Load operation mode.
    /// </summary>
    public enum LoadMode
    {
        /// <summary>
        /// Add mode.
        /// </summary>
        Add,
        /// <summary>
        /// Replace mode.
        /// </summary>
        Replace,
        /// <summary>
        /// ResetAndAdd mode.
        /// </summary>
        ResetAndAdd
    }

    /// <summary>
    /// Simple visitor interface.
    /// Used for visiting the hierarchy of configuration Type attributes.
    /// </summary>
    public interface IMetadataVisitor
    {
        /// <summary>
        /// Visit a Configuration.
        /// </summary>
        /// <param name="configuration">the visited Configuration</param>
        void OnConfiguration(ConfigurationDatabase configuration);

        /// <summary>
        /// Visit a Domain.
        /// </summary>
        /// <param name="domain">the visited Domain</param>
        void OnDomain(Domain domain);

        /// <summary>
        /// Visit Type.
        /// </summary>
        /// <param name="type">the visited Type</param>
        void OnType(Type type);

        /// <summary>
        /// Visit Attribute.
        /// </summary>
        /// <param name="attribute">the visited Attribute</param>
        void OnAttribute(Attribute attribute);
    }
}
