/// All interfaces under Adapters are unsupported and may be altered in future releases of RobotStudio.
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>   An instance.   </summary>
    public struct CfgInstance
    {
        /// <summary>   Name of the instance.   </summary>
        public string Name;

        /// <summary>   Identifier of the instance.   </summary>
        public ulong Id;

        /// <summary>   Constructor.   </summary>
        ///
        /// <param name="name"> The name.   </param>
        /// <param name="id">   The identifier.   </param>
        public CfgInstance(string name, uint id)
        {
            Name = name;
            Id = id;
        }
    }
}
