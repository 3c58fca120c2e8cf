/*
 * Abstract base for servers that stores the server type, protocol, node address and display name.
 * It loads an icon image when the RobView API and its GUI exist. Setting ParentMachine calls the
 * overridable OnParentMachineSet hook, and the plant structure location is set only through
 * SetPlantStructureLocation. Dispose releases the image, then calls the subclass's Dispose(true)
 * and suppresses finalization.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public abstract class ServerBase : IServer, IMachineElement
    {
        ServerTypes _serverType;
        string _plantStructureLocation;
        string _protocol;
        /// <summary>
        /// Holds the node argument from the constructor.
        /// </summary>
        string _IPAddress;
        /// <summary>
        /// Holds the name argument; read and written through Name.
        /// </summary>
        string _alias;
        Image _image;

        bool _disposed = false;

        IMachine _parentMachine;

        /// <summary>
        /// Subclasses free their own resources here; Dispose() calls it with true.
        /// </summary>
        public abstract void Dispose(bool disposing);

        /// <summary>
        /// Leaves every field at its default, with no image and the default ServerTypes value.
        /// </summary>
        public ServerBase()
        {

        }
        
        public ServerBase(ServerTypes serverType, string protocol, string name, string node)
        {
            _serverType = serverType;
            _protocol = protocol;
            _IPAddress = node;
            _alias = name;

            // Without the API or its GUI no image is loaded and Image stays null.
            if (RobView.API != null && RobView.API.GUI != null)
            {
                _image = RobView.API.GUI.LoadEmbeddedImage("data_refresh.png", RobView.API.GetType());
            }
        }

        /// <summary>
        /// Null until SetPlantStructureLocation is called.
        /// </summary>
        public string PlantStructureLocation
        {
            get
            {
                return _plantStructureLocation;
            }
        }

        public IMachine ParentMachine
        {
            get
            {
                return _parentMachine;
            }
            set
            {
                _parentMachine = value;
                // The hook runs after the field is stored, on every set, including null or the
                // same machine.
                OnParentMachineSet(_parentMachine);
            }
        }

        public ServerTypes ServerType
        {
            get { return _serverType; }
            set { _serverType = value; }
        }

        public string Protocol
        {
            get { return _protocol; }
        }

        public string IPAddress
        {
            get { return _IPAddress; }
        }

        public string Name
        {
            get { return _alias; }
            set { _alias = value; }
        }

        public virtual Image Image
        {
            get { return _image; }
        }

        public void SetPlantStructureLocation(string location)
        {
            _plantStructureLocation = location;
        }

        /// <summary>
        /// Empty by default; override it to react when the server is attached to a machine.
        /// </summary>
        public virtual void OnParentMachineSet(IMachine machine)
        {
        }


        /// <summary>
        /// Releases all resources directly used by this instance.
        /// </summary>
        public void Dispose()
        {
            // The image is nulled after disposal so a second Dispose call does not dispose it
            // again, though Dispose(true) still runs each time.
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }

            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
