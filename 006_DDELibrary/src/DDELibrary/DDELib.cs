using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DDELibrary
{
    #region WIN32 API and DDE DEfines
    //--------------------------------------------
    // DDE Library enums, delarations and defines
    //--------------------------------------------
    #region Windows API and DDE Mgmt Library

    // A collection of WIN32 API and DDE Manager related enums and declarations
    //

    internal enum DDEReturnStatus
    {
        /// <summary>
        /// Not processed is zero, so a reply with neither the busy nor the acknowledge bit set
        /// reads as declined.
        /// </summary>
        FNOTPROCESSED = 0x0000,
        /// <summary>
        /// Busy and acknowledge are separate single bits in the high byte of a reply and are meant
        /// to be tested as flags.
        /// </summary>
        FBUSY = 0x4000,
        FACK = 0x8000
    }

    /// <summary>
    /// Only standard clipboard format numbers are listed; CF_NONE is zero and stands for no format.
    /// </summary>
    internal enum ClipboardFormats
    {
        CF_NONE = 0,
        CF_TEXT = 1,
        CF_BITMAP = 2,
        CF_METAFILEPICT = 3,
        CF_UNICODETEXT = 13
    }

    /// <summary>
    /// Sequential layout with ANSI strings fixes how these two fields are passed across an
    /// unmanaged call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DDEServiceData
    {
        public String ServiceName;   // Name of the DDE service
        public String ServerPath;    // Path of the DDE service
    }

    /// <summary>
    /// Holds a list of messages sent when a DDE server will response
    /// on request and when one should check for server response
    /// </summary>
    internal enum TransactionType
    {
        /// <summary>
        /// The low bits of each code tell transactions apart, and the high bits are class flags
        /// shared within a group.
        /// </summary>
        XTYP_REGISTER = 0x80a2,	      // Register of this DDE name server
        XTYP_UNREGISTER = 0x80d2,      // UnRegister this DDE name server
        
        /// <summary>
        /// Advise data arrives for items a client already started watching, so it follows a start
        /// advise.
        /// </summary>
        XTYP_ADVDATA = 0x4010,	      // Server returns advice on item
        XTYP_ADVSTART = 0x1030,	      // Indicates start of StartAdvice
        XTYP_ADVSTOP = 0x8040,	      // Indicates end of StopAdvice
        XTYP_XACT_COMPLETE = 0x8080,
        XTYP_DISCONNECT = 0x80c2,	     // A previous connected has been lost   
        XTYP_EXECUTE = 0x4050,	       // Server executes a command
        XTYP_REQUEST = 0x20b0,	       // Advice a single item of data (just one shot)
        XTYP_POKE = 0x4090	           // Poke a value on the server/file/cell              
    }

    
    /// <summary>
    /// Defines all DDE error that can be returned from DDE Mgmt Library 
    /// </summary>
    public enum DDEErrors
    {
        /// <summary>
        /// Every error code shares the 0x4000 base and runs upward one at a time; zero alone means
        /// no error.
        /// </summary>
        NOERROR = 0x0000,

        ADVACKTIMEOUT = 0x4000,   // Client advice timed out
        BUSY = 0x4001,            //  Server transaction busy, do retry later
        DATAACKTIMEOUT = 0x4002,  // Server response timed out, or data not available  
        DLL_NOT_INITIALIZED = 0x4003,  // if fail to call DDE Init during application setup
        DLL_USAGE = 0x4004,
        EXECACKTIMEOUT = 0x4005,  // Server did not respond within the timeout
        INVALIDPARAMETER = 0x4006,
        LOW_MEMORY = 0x4007,       // Application run's out of memory
        MEMORY_ERROR = 0x4008,
        NOTPROCESSED = 0x4009,     // Server transaction failed
        NO_CONV_ESTABLISHED = 0x400A,  // Client was unable to established a conversation with a server
        POKEACKTIMEOUT = 0x400B,   // Server did not respond to the poke message
        POSTMSG_FAILED = 0x400C,
        REENTRANCY = 0x400D,
        SERVER_DIED = 0x400E,      // A server, on whom a DDE client depends, terminated
        SYS_ERROR = 0x400F,
        UNADVACKTIMEOUT = 0x4010,  // Client's response on unadvise message timed out
        UNFOUND_QUEUE_ID = 0x4011
    }

    #endregion
    #endregion
}
