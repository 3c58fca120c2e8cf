/*
 * Exposes four read-only system variables: the RobotWare version and the X, Y and Z world-frame
 * coordinates of the active mechanical unit. Each RefreshTag call reads one value from the
 * server's controller connection into the inherited _value field and then returns the base class's
 * RefreshTag result. The Value getter returns only what the last refresh stored, so reading before
 * any refresh gives whatever SystemVariable starts _value with. Every Value setter logs a warning
 * and discards the assignment.
 */
using System;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.IO;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
    /// <summary>
    /// Представляет системную переменную "Version"
    /// </summary>
    internal class VersionVariable : SystemVariable
    {
        internal VersionVariable(RABServer server, string name):
            base(server, name)
        {
        }
        /// <summary>
        /// Unit returns the fixed label "Version". Type is not overridden here, unlike the position
        /// classes, so it comes from SystemVariable.
        /// </summary>
        public override string Unit
        {
            get
            {
                return ("Version");
            }
        }
        public override object Value
        {
            get
            {
                return (_value);
            }
            // The assigned value is ignored, so _value changes only through RefreshTag.
            set
            {
                Logger.Internal.LogMessage(Severity.Warning, "RABServer", "Writing to system variable is not yet implemented");
            }
        }
        internal override bool RefreshTag()
        {
            // _value is set before the base refresh runs, so any base-class handling of the value
            // sees the new version.
            _value = _server._IRC5Controller._capiController.RobotWare.Version;

            return (base.RefreshTag());
        }
    }
    /// <summary>
    /// Представляет системную переменную "X position"
    /// </summary>
    internal class XPositionVariable : SystemVariable
    {
        internal XPositionVariable(RABServer server, string name) :
            base(server, name)
        {
        }
        /// <summary>
        /// Reported as Double because the value is one coordinate component of the position
        /// translation.
        /// </summary>
        public override TagType Type
        {
            get { return (TagType.Double); }
        }
        public override object Value
        {
            get
            {
                return (_value);
            }
            set
            {
                Logger.Internal.LogMessage(Severity.Warning, "RABServer", "Writing to system variable is not yet implemented");
            }
        }
        internal override bool RefreshTag()
        {
            // GetPosition is called fresh in each refresh, and the Y and Z classes make their own
            // calls. On a moving robot the three coordinates can therefore come from different
            // moments.
            _value = _server._IRC5Controller._capiController.MotionSystem.ActiveMechanicalUnit.GetPosition(CoordinateSystemType.World).Trans.X;

            return (base.RefreshTag());
        }
    }
    /// <summary>
    /// Представляет системную переменную "Y position"
    /// </summary>
    internal class YPositionVariable : SystemVariable
    {
        internal YPositionVariable(RABServer server, string name) :
            base(server, name)
        {
        }
        public override TagType Type
        {
            get { return (TagType.Double); }
        }
        public override object Value
        {
            get
            {
                return (_value);
            }
            set
            {
                Logger.Internal.LogMessage(Severity.Warning, "RABServer", "Writing to system variable is not yet implemented");
            }
        }
        internal override bool RefreshTag()
        {
            // Same world-frame query as the X variable, taking the Y component of the translation.
            _value = _server._IRC5Controller._capiController.MotionSystem.ActiveMechanicalUnit.GetPosition(CoordinateSystemType.World).Trans.Y;

            return (base.RefreshTag());
        }
    }
    /// <summary>
    /// Представляет системную переменную "Z position"
    /// </summary>
    internal class ZPositionVariable : SystemVariable
    {
        internal ZPositionVariable(RABServer server, string name) :
            base(server, name)
        {
        }
        public override TagType Type
        {
            get { return (TagType.Double); }
        }
        public override object Value
        {
            get
            {
                return (_value);
            }
            set
            {
                Logger.Internal.LogMessage(Severity.Warning, "RABServer", "Writing to system variable is not yet implemented");
            }
        }
        internal override bool RefreshTag()
        {
            // Same world-frame query as the X variable, taking the Z component of the translation.
            _value = _server._IRC5Controller._capiController.MotionSystem.ActiveMechanicalUnit.GetPosition(CoordinateSystemType.World).Trans.Z;

            return (base.RefreshTag());
        }
    }
}
