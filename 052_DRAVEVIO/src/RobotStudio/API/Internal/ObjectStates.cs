using System;
using DRAVEVIO.Robotics.RobotStudio;

namespace RobotStudio.API.Internal
{
    /// <summary>	
    /// Defines object state flag.	
    /// </summary>	
    [Flags]
    public enum ObjectStates
    {
        /// <summary>
        /// Values are single bits. 0x20, 0x100 and 0x200 are declared at the end, but the
        /// composites above may use them because enum members can refer to later members.
        /// </summary>
        None = 0,
        /// <summary>
        /// Object states for dynamic properties. 
        /// </summary>
        DynamicPropertyValues = 0x1,
        /// <summary>
        /// Object states for I/O signal values.
        /// </summary>
        IOSignalValues = 0x2,
        /// <summary>
        /// Object states for transformation.
        /// </summary>
        Transform = 0x4,
        /// <summary>
        /// Object states for visibility.
        /// </summary>
        Visibility = 0x8,
        /// <summary>
        /// Object states for joint values.
        /// </summary>
        JointValues = 0x10,
        
        /// <summary>
        /// Object states for controller signal's values. 
        /// </summary>
        ControllerSignalValues = 0x40,
        /// <summary>
        /// Object states for controller variable's values
        /// </summary>
        ControllerVariableValues = 0x80,

        /// <summary>
        /// All controller's object states
        /// </summary>
        ControllerStates = ControllerSignalValues | ControllerVariableValues | ControllerEntryPoint,
        /// <summary>
        /// Object states
        /// </summary>
        ObjectStates = DynamicPropertyValues 
                        | IOSignalValues 
                        | Transform 
                        | Visibility 
                        | JointValues
                        | Attachments
                        | AttachmentParent,

        /// <summary>
        /// All state
        /// </summary>

        All = 0xFFFFFF,
        /// <summary>
        /// (Not supported) Object states for attachment member.
        /// </summary>
        [Obsolete]
        Attachments = 0x20,
        /// <summary>
        /// Object states for attachment parent.
        /// </summary>
        AttachmentParent = 0x200,
        /// <summary>
        /// (Not supported) Object states for controller PP to main. 
        /// </summary>
        [Obsolete]
        ControllerEntryPoint = 0x100,

    }
}
