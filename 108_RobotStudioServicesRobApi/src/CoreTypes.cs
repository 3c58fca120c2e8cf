/*
 * Defines the basic types that callers of the robot API work with. ErrorStrings maps numeric
 * status codes to readable messages. It checks a fixed table first, then falls back to the name of
 * a RobHResult value. RobApiResult pairs an int status with an optional data string, and its
 * Timeout flag and ToString both read that status through RobHResult. RobCfgAttribute and
 * RobCfgInstance are read-only views over string-keyed dictionaries that the library builds
 * internally. The attribute class turns known metadata keys into typed properties, and the
 * instance class exposes raw and converted attribute values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Text;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Static lookup from status code to message text. The table is filled once by the static
    /// constructor, and GetErrorString only reads it afterwards.
    /// </summary>
    public static class ErrorStrings
    {
        /// <summary>
        /// Keyed by the unsigned form of the status code, so a lookup must convert a signed int
        /// status to uint before searching.
        /// </summary>
        static Dictionary<uint, string> _errors = new Dictionary<uint, string>();

        /// <summary>
        /// Runs once, before the first use of ErrorStrings. Dictionary.Add throws if a code is
        /// added twice, and that would surface as a TypeInitializationException on first use of the
        /// class. Every code in this block must therefore be unique. The order of the entries does
        /// not matter, because lookups are hashed.
        /// </summary>
        static ErrorStrings()
        {
            _errors.Add(0x80040001, "The requested poll level could not be met, poll level low is used.");
            _errors.Add(0x80040002, "The requested poll level could not be met, poll level medium is used.");
            _errors.Add(0xC0040401, "No connection with controller.");
            _errors.Add(0xC0040402, "Error connecting to controller.");
            _errors.Add(0xC0040403, "No response from controller.");
            _errors.Add(0xC0040404, "Message queue full. (Should only happen if asynchronous calls are made.)");
            _errors.Add(0xC0040405, "Waiting for a resource.");
            _errors.Add(0xC0040406, "The message sent is too large to handle.");
            _errors.Add(0xC0040408, "A string does not contain characters exclusively from a supported encoding,  for example ISO-8859-1 (ISO-Latin1).");
            _errors.Add(0xC0040409, "The resource can not be released since it is in use.");
            _errors.Add(0xC0040410, "The client is already logged on as a controller user.");
            _errors.Add(0xC0040411, "The controller was not present in NetScan.");
            _errors.Add(0xC0040412, "The NetScanID is no longer in use. Controller removed from list.");
            _errors.Add(0xC0040413, "The client id is not associated with a controller user. Returned only by methods that need to check this before sending request to controller. Otherwise, see 0xC004840F.");
            _errors.Add(0xC0040414, "The RobotWare version is later than the installed Robot Communication Runtime. A newer Robot Communication Runtime needs to be installed.");
            _errors.Add(0xC0040415, "The major and minor part of the RobotWare version is known, but the revision is later and not fully compatible. A newer Robot Communication Runtime needs to be installed.");
            _errors.Add(0xC0040416, "The RobotWare version is no longer supported.");
            _errors.Add(0xC0040417, "The helper type is not supported by the RobotWare. Helper might be obsolete or for later RobotWare versions, or the helper may not be supported by a BootLevel controller.");
            _errors.Add(0xC0040418, "System id and network id mismatch, they do not identify the same controller.");
            _errors.Add(0xC0040419, "Network connection to the controller is not possible, the system does not have the required option");
            _errors.Add(0xC0040601, "Call was made by other client than the one that made the Connect() call.");
            _errors.Add(0xC0040602, "File not found on the local file system. Can be that file, directory or device does not exist");
            _errors.Add(0xC0040603, "File not found on the remote file system. Can be that file, directory or device does not exist.");
            _errors.Add(0xC0040604, "Error when accessing/creating file on the local file system.");
            _errors.Add(0xC0040605, "Error when accessing/creating file on the remote file system.");
            _errors.Add(0xC0040606, "The path or filename is too long or otherwise bad for the VxWorks file system.");
            _errors.Add(0xC0040607, "The file transfer was interrupted. When transferring to remote system, the cause may be that the remote device is full.");
            _errors.Add(0xC0040608, "The local device is full.");
            _errors.Add(0xC0040609, "Client already has a connection and can not make a new connection until the present one is disconnected.");
            _errors.Add(0xC0040701, "One or more files in the release directory is corrupt and cannot be used when launching a VC.");
            _errors.Add(0xC0040702, "One or more files in the system directory is corrupt and cannot be used when launching a VC.");
            _errors.Add(0xC0040703, "A VC for this system has already been started; only one VC per system is allowed.");
            _errors.Add(0xC0040704, "Could not warm start VC since it must be cold started first.");
            _errors.Add(0xC0040705, "The requested operation failed since VC ownership is not held or could not be obtained.");
            _errors.Add(0xC0048501, "Out of memory.");
            _errors.Add(0xC0048502, "Not yet implemented.");
            _errors.Add(0xC0048503, "The service is not supported in this version of the controller.");
            _errors.Add(0xC0048504, "Operation not allowed on active system.");
            _errors.Add(0xC0048505, "The data requested does not exist.");
            _errors.Add(0xC0048506, "The directory does not contain all required data to complete the operation.");
            _errors.Add(0xC0048507, "Operation rejected by the controller safety access restriction mechanism.");
            _errors.Add(0xC0048508, "The resource is not held by caller.");
            _errors.Add(0xC0048509, "An argument specified by the client is not valid for this type of operation.");
            _errors.Add(0xC004850A, "Mismatch in controller id between backup and current system.");
            _errors.Add(0xC004850B, "Mismatch in key id, that is, options, languages and so on. between backup and current system.");
            _errors.Add(0xC004850C, "Mismatch in robot type between backup and current system.");
            _errors.Add(0xC004850D, "Client not allowed to log on as local user.");
            _errors.Add(0xC004850F, "The client is not logged on as a controller user.");
            _errors.Add(0xC0048510, "The requested resource is already held by caller");
            _errors.Add(0xC0048511, "The max number of connected clients has been reached.");
            _errors.Add(0xC0048512, "No request active for the given user.");
            _errors.Add(0xC0048513, "Operation/request timed out on controller.");
            _errors.Add(0xC0048514, "No local user is logged on.");
            _errors.Add(0xC0048515, "The operation was not allowed for the given user.");
            _errors.Add(0xC0048516, "The URL used to initialize the helper does not resolve to a valid object.");
            _errors.Add(0xC0048517, "The amount of data is too large to fulfill the request.");
            _errors.Add(0xC0048518, "Controller is busy. Try again later.");
            _errors.Add(0xC0048519, "The request was denied.");
            _errors.Add(0xC004851A, "Requested resource is held by someone else.");
            _errors.Add(0xC004851B, "Requested feature is disabled.");
            _errors.Add(0xC004851C, "The operation is not allowed in current operation mode. For example, a remote user may not be allowed to perform the operation in manual mode.");
            _errors.Add(0xC004851D, "The user does not have required mastership for the operation.");
            _errors.Add(0xC004851E, "Operation not allowed while backup in progress.");
            _errors.Add(0xC004851F, "Operation not allowed when tasks are in synchronized state.");
            _errors.Add(0xC0048520, "Operation not allowed when task is not active in task selection panel.");
            _errors.Add(0xC0048521, "Mismatch in controller id between backup and current system.");
            _errors.Add(0xC0048522, "Mismatch in controller id between backup and current.");
            _errors.Add(0xC0048523, "Invalid client id.");
            _errors.Add(0xC0048540, "User name contains invalid characters.");
            _errors.Add(0xC0048541, "Password contains invalid characters.");
            _errors.Add(0xC0048542, "Specified user does not exist.");
            _errors.Add(0xC0048543, "Logged in user is not allowed to delete its own account.");
            _errors.Add(0xC0048544, "The user already has role.");
            _errors.Add(0xC0048545, "Max number of roless reached for user.");
            _errors.Add(0xC0048546, "Wrong password.");
            _errors.Add(0xC0048547, "Password change not enabled for user.");
            _errors.Add(0xC0048548, "Logged in user cannot disable its own account.");
            _errors.Add(0xC0048549, "Password requirement not fulfilled, e.g. too short.");
            _errors.Add(0xC004854E, "Operation rejected because the limit of logged in local clients is already reached. Only one allowed.");
            _errors.Add(0xC0048552, "Reject because not allowed in current controller state.");
            _errors.Add(0xC0048553, "Reject because not allowed in current energy state.");
            _errors.Add(0xC0048554, "Reject because not allowed in current joystick state.");
            _errors.Add(0xC0048555, "Reject because not allowed when image was lost at last shutdown.");
            _errors.Add(0xC0048556, "Reject because not allowed in current mechanical state.");
            _errors.Add(0xC0048557, "Reject because not allowed due to installed restrictions.");
            _errors.Add(0xC0048558, "Remote manual mode privilidges reject because not in manual reduced speed or enabling device released.");
            _errors.Add(0xC0048559, "Reject because system is busy with a state changing operation.");
            _errors.Add(0xC004855A, "Reject because power fail in progress.");
            _errors.Add(0xC004855B, "Account is locked due to too many login failures.");
            _errors.Add(0xC0049100, "RAPID symbol was not found.");
            _errors.Add(0xC0049101, "The given source position is illegal for the operation.");
            _errors.Add(0xC0049102, "The given file was not recognized as a program file, for example the XML semantics may be incorrect.");
            _errors.Add(0xC0049103, "Ambiguous module name.");
            _errors.Add(0xC0049104, "The RAPID program name is not set.");
            _errors.Add(0xC0049105, "Module is read protected.");
            _errors.Add(0xC0049106, "Module is write protected.");
            _errors.Add(0xC0049107, "Operation is illegal in current execution state.");
            _errors.Add(0xC0049108, "Operation is illegal in current task state.");
            _errors.Add(0xC0049109, "The robot is not on path and is unable to restart. Regain to or clear path.");
            _errors.Add(0xC004910A, "Operation is illegal at current execution level.");
            _errors.Add(0xC004910B, "Operation can not be performed without destroying the current execution context.");
            _errors.Add(0xC004910C, "The RAPID heap memory is full.");
            _errors.Add(0xC004910D, "Operation not allowed due to syntax error(s).");
            _errors.Add(0xC004910E, "Operation not allowed due to semantic error(s).");
            _errors.Add(0xC004910F, "Given routine is not a legal entry point. Possible reasons are: routine is a function, or routine has parameters.");
            _errors.Add(0xC0049110, "Illegal to move PCP to given place.");
            _errors.Add(0xC0049111, "Max number of rob targets exceeded.");
            _errors.Add(0xC0049112, "Object is not mod possible. Possible reasons are: object is a variable, object is a parameter, object is an array.");
            _errors.Add(0xC0049113, "Operation not allowed with displacement active.");
            _errors.Add(0xC0049114, "The robot is not on path and is unable to restart. Regain to path. Clear is not allowed.");
            _errors.Add(0xC0049115, "Previously planned path remains. Choose to either consume the path, which means the initial movement might be in an unexpected direction, or to clear the path and move directly to next target.");
            _errors.Add(0xC0049123, "Symbol not possible to modify in current state, because symbol is referenced (e.g. used in an array).");
            _errors.Add(0xC004A100, "General file handling error.");
            _errors.Add(0xC004A101, "The device is full.");
            _errors.Add(0xC004A102, "Wrong disk. Change disk and try again.");
            _errors.Add(0xC004A103, "The device is not ready.");
            _errors.Add(0xC004A104, "Invalid path.");
            _errors.Add(0xC004A105, "Not a valid device.");
            _errors.Add(0xC004A106, "Unable to create directory.");
            _errors.Add(0xC004A107, "The directory does not exist.");
            _errors.Add(0xC004A108, "The directory already exists.");
            _errors.Add(0xC004A109, "The directory contains data.");
            _errors.Add(0xC004A10B, "Unable to create file.");
            _errors.Add(0xC004A10C, "File not found or could not be opened for reading.");
            _errors.Add(0xC004A10D, "File name too long");
            _errors.Add(0xC004A10E, "Not enough space.");
            _errors.Add(0xC004A10F, "Too long path.");
            _errors.Add(0xC004A300, "Disable of unit not allowed at trustlevel 0.");
            _errors.Add(0xC004A303, "Operation not allowed on a resultant of a cross connection.");
            _errors.Add(0xC004A304, "Write of signal set by device transfer operation is not allowed.");
            _errors.Add(0xC004A310, "Write of signal not allowed in manual mode unless the enabling switch is pressed");
            _errors.Add(0xC004A508, "Cfg file contains errors.");
            _errors.Add(0xC004AC00, "IPC slot not found.");
            _errors.Add(0xC0048524, "Task Selection Panel disabled, could be disabled when running only one task.");
            _errors.Add(0xC0048525, "Operation not allowed in sysfail.");
            _errors.Add(0xC0048526, "Invalid subnet mask.");
            _errors.Add(0xC0048527, "Invalid IP address.");
            _errors.Add(0xC0048528, "The IP address does already exist on the network.");
            _errors.Add(0xC0048529, "The condition is not true / no such condition.");
            _errors.Add(0xC004852A, "Action not possible when movement has not finished. Step to finish movement.");
            _errors.Add(0xC004852B, "Action not possible when external client has control over motion.");
            _errors.Add(0xC004852C, "Action not possible since mastership over motion is held.");
            _errors.Add(0xC0048530, "Invalid size.");
            _errors.Add(0xC0048531, "Name already exist.");
            _errors.Add(0xC0048532, "Invalid message.");
            _errors.Add(0xC0048536, "Invalid gateway address.");
            _errors.Add(0xC004AC14, "Operation for the safety controller failed.");
            _errors.Add(0xC004AC13, "Invalid pin code.");
            _errors.Add(0xC004AC12, "Operation is not locked.");
            _errors.Add(0xC004AC0F, "Operation is locked.");
            _errors.Add(0xC004AC0E, "The requested operation is already in progress.");
            _errors.Add(0xC004AC03, "Option missing or not valid.");
            _errors.Add(0xC004AC0B, "Communication with the Safety Controller failed.");
            _errors.Add(0xC004AC04, "Invalid identity.");
            _errors.Add(0xC004AC05, "Configuration has not been validated.");
            _errors.Add(0xC004AC07, "Synchcheck is missing.");
            _errors.Add(0xC0040501, "The specified system is not valid.");
            _errors.Add(0xC0040502, "No imagefile has been created for the selected system.");
            _errors.Add(0xC0040503, "There was not enough disk space for method to execute.");
            _errors.Add(0xC0040504, "A vital application for interface operation was missing. The application should be reinstalled.");
            _errors.Add(0xC0040505, "The interface encountered errors while spawning an external process.");
            _errors.Add(0xC0040506, "Could not create directory.");
            _errors.Add(0xC0040507, "Missing or wrong disk specified.");
            _errors.Add(0xC0040509, "Error while creating file.");
            _errors.Add(0xC004050A, "Error while reading file.");
            _errors.Add(0xC004050B, "Error while writing file.");
            _errors.Add(0xC004050C, "Error while trying to copy file.");
            _errors.Add(0xC004050D, "Could not delete file.");
            _errors.Add(0xC004050E, "Loginname or password refused by remote host.");
            _errors.Add(0xC004050F, "There was not enough disk space on remote host for method to execute.");
            _errors.Add(0xC0040510, "Could not create remote directory.");
            _errors.Add(0xC0040511, "Could not change working directory on remote host.");
            _errors.Add(0xC0040512, "Could not delete remote file.");
            _errors.Add(0xC0040513, "The filesize could not be retrieved from a file on the remote host.");
            _errors.Add(0xC0040515, "The transmission was interrupted during file transfer, or the whole file wasn't transferred.");
            _errors.Add(0xC0040516, "Socket initialization error.");
            _errors.Add(0xC0040517, "Connection was refused by remote host.");
            _errors.Add(0xC0040518, "Connection to remote host timed out.");
            _errors.Add(0xC0040519, "The address of the remote host was invalid or could not be found.");
            _errors.Add(0xC004051A, "Unknown network error encountered.");
            _errors.Add(0xC004051B, "A duplicate system name has been found.");
            _errors.Add(0xC004051C, "Invalid keystring detected.");
            _errors.Add(0xC004051D, "The signature number of the selected program does not match the specified keystring signature number.");
            _errors.Add(0xC004051E, "One of the programs used by the system is unavailable.");
            _errors.Add(0xC004051F, "Unable to save configuration files.");
            _errors.Add(0xC0040520, "The serialnumber is not correct or mismatches the RW-serialnumber.");
            _errors.Add(0xC0040521, "A duplicate program has been found.");
            _errors.Add(0xC0040522, "Invalid program detected.");
            _errors.Add(0x00040523, "Password is required for this username.");
            _errors.Add(0xC0040524, "The data transfer has been aborted.");
            _errors.Add(0x00040525, "Command not implemented, superfluos at this site.");
            _errors.Add(0xC0040526, "Need account for storing files or logging in.");
            _errors.Add(0xC0040527, "Service not available.");
            _errors.Add(0xC0040528, "Cannot open data connection, or data connection closed, transfer aborted.");
            _errors.Add(0xC0040529, "Requested file action not taken.");
            _errors.Add(0xC0040530, "Requested action aborted.");
            _errors.Add(0xC0040531, "Requested action not taken. Insufficent storage space in system.");
            _errors.Add(0xC0040532, "Syntax error or Bad sequence of commands.");
            _errors.Add(0xC0040533, "Command not implemented on server.");
            _errors.Add(0xC0040534, "Not logged in.");
            _errors.Add(0xC0040535, "Exceed storage allocation.");
            _errors.Add(0xC0040536, "File name not allowed.");
            _errors.Add(0xC0040537, "Client is connected, and cannot make new connection until disconnected");
            _errors.Add(0xC0040538, "The specified path was too long.");
            _errors.Add(0xC0040539, "The specified name was too long.");
            _errors.Add(0x00040540, "The specified drivemodule slot is empty.");
            _errors.Add(0xC0040541, "The no media could be found, or no media met the search criteria.");
            _errors.Add(0xC004AC01, "Message queue full.");
            _errors.Add(0xC004AC08, "Configuration is locked.");
            _errors.Add(0xC004AC09, "Operation is only valid in manual mode.");
            _errors.Add(0xC004AC0A, "Operation is only valid in motors off.");
            _errors.Add(0xC004AC06, "Data invalid, semantic error or corrupt data.");
            _errors.Add(0xFAFA0001, "Controller not found.");
            _errors.Add(0xFAFA0002, "Timeout.");
            _errors.Add(0xFAFA0003, "Invalid data.");
        }
        /// <summary>
        /// Resolves a status in three steps. First it tries the message table, then the RobHResult
        /// enum name, and finally it returns a fixed fallback text. For example, passing
        /// unchecked((int)0xC0040401) becomes the uint 0xC0040401 and returns "No connection with
        /// controller." A code found in neither place returns "Unknown error".
        /// </summary>
        public static string GetErrorString(int err)
        {
            // Reinterprets the int's bits as uint in the default unchecked context. This lets a
            // negative int status match the unsigned key it was registered under.
            uint e = (uint)err;
            string s;
            // Table messages take priority over enum names, so a code that is both in the table
            // and defined in RobHResult returns the table text.
            if (_errors.TryGetValue(e, out s))
                return s;

            // Enum.IsDefined receives a uint here. This works only while RobHResult's underlying
            // type is uint, because IsDefined throws when the value's type differs from the enum's
            // underlying type.
            if (Enum.IsDefined(typeof(RobHResult), e))
                return ((RobHResult)e).ToString();

            // Reached for any code absent from both the table and the enum, including zero unless
            // either of them defines it.
            return "Unknown error";
        }
    }

    /// <summary>
    /// Immutable outcome of an API call: an int status code plus an optional text payload. Both
    /// properties are set only by the constructors.
    /// </summary>
    public class RobApiResult
    {
        /// <summary>
        /// Holds the raw status as a signed int. Values built from RobHResult keep the same bit
        /// pattern, so they can be passed to ErrorStrings.GetErrorString.
        /// </summary>
        public int Status { get; private set; }
        /// <summary>
        /// May be null, for example when the RobHResult-only constructor is used. ToString treats
        /// null as empty text.
        /// </summary>
        public string Data { get; private set; }

        /// <summary>
        /// True only when Status equals the timeout code. The unchecked cast compares on the same
        /// int bit pattern that the RobHResult constructors store.
        /// </summary>
        public bool Timeout { get { return Status == unchecked((int)RobHResult.ROB_E_TIMEOUT); } }

        /// <summary>
        /// Public constructor for callers that already have a signed status value. The value is
        /// stored without validation.
        /// </summary>
        public RobApiResult(int status, string data)
        {
            Status = status;
            Data = data;
        }

        /// <summary>
        /// Stores the enum value's bits as an int. This is the form that Timeout and ToString
        /// expect.
        /// </summary>
        internal RobApiResult(RobHResult result, string data)
        {
            // In the default unchecked context, this conversion wraps enum values above
            // int.MaxValue into negative ints instead of throwing.
            Status = (int)result;
            Data = data;
        }

        /// <summary>
        /// Convenience overload for results with no payload. Data ends up null.
        /// </summary>
        internal RobApiResult(RobHResult result) : this(result, null)
        {
        }

        /// <summary>
        /// Private, so code outside the class must supply a status through one of the other
        /// constructors.
        /// </summary>
        private RobApiResult() {}

        /// <summary>
        /// Builds a one-line summary for logs or debugging. It shows the status as a RobHResult, a
        /// shortened data preview and a timeout marker.
        /// </summary>
        public override string ToString()
        {
            String s = Data ?? "";
            // Caps the preview at 80 characters. A 100-character Data prints its first 80
            // characters followed by "...", 83 characters in all. Data of 80 characters or fewer
            // prints whole.
            if (s.Length > 80)
                s = s.Substring(0, 80) + "...";
            // Casting Status to RobHResult prints the enum name when one is defined and the plain
            // number otherwise. " TIMEOUT" is appended only when the Timeout property is true.
            return String.Format("status:{0} data:{1}", (RobHResult)Status, s) + (Timeout ? " TIMEOUT" : "");
        }
    }

    /// <summary>
    /// Describes one configuration attribute from its raw metadata map. Each property reads one
    /// fixed key and returns a default when that key is missing.
    /// </summary>
    public class RobCfgAttribute
    {
        /// <summary>
        /// Raw metadata strings, such as the "type", "numbers", "mandatory", "init", "min" and
        /// "max" entries read below. Key case matching follows whatever comparer the supplied
        /// dictionary uses.
        /// </summary>
        private IReadOnlyDictionary<String, String> _values;

        /// <summary>
        /// Internal, so only the library creates attribute descriptions. The dictionary is kept by
        /// reference, not copied.
        /// </summary>
        internal RobCfgAttribute(String name, IReadOnlyDictionary<String, String> values)
        {
            Name = name;
            _values = values;
        }

        public String Name { get; private set; }

        /// <summary>
        /// Missing or unparsable type text yields RobCfgType.Unknown rather than an exception.
        /// </summary>
        public RobCfgType Type
        {
            get
            {
                String v;
                if (!_values.TryGetValue("type", out v))
                    return RobCfgType.Unknown;
                RobCfgType t;
                // The parse ignores case, so "Bool" and "bool" match the same member.
                // Enum.TryParse also accepts numeric text, which succeeds even for a number that
                // names no member.
                if (Enum.TryParse(v, true, out t))
                    return t;
                return RobCfgType.Unknown;
            }
        }

        /// <summary>
        /// Returns 0 when the "numbers" key is absent.
        /// </summary>
        public Int32 Number
        {
            get
            {
                String v;
                // Int32.Parse uses the current culture and throws FormatException for non-integer
                // text. A present but malformed value therefore throws instead of falling back to
                // 0.
                if (_values.TryGetValue("numbers", out v))
                    return Int32.Parse(v);
                return 0;
            }
        }

        /// <summary>
        /// False when the key is missing. A present value must be "true" or "false" in any case, or
        /// Boolean.Parse throws.
        /// </summary>
        public Boolean Mandatory
        {
            get
            {
                String v;
                // The && short-circuits, so Boolean.Parse runs only when the key exists.
                return _values.TryGetValue("mandatory", out v) && Boolean.Parse(v);
            }
        }

        /// <summary>
        /// Default, Minimum and Maximum return the raw metadata text without parsing, or null when
        /// the key is absent. Callers convert the text themselves.
        /// </summary>
        public String Default
        {
            get
            {
                String v;
                return _values.TryGetValue("init", out v) ? v : null;
            }
        }

        public String Minimum
        {
            get
            {
                String v;
                return _values.TryGetValue("min", out v) ? v : null;
            }
        }

        public String Maximum
        {
            get
            {
                String v;
                return _values.TryGetValue("max", out v) ? v : null;
            }
        }

        /// <summary>
        /// Returns a new copy with case-insensitive keys, so changes to the result never reach
        /// _values. If the source has keys that differ only by case, ToDictionary throws
        /// ArgumentException.
        /// </summary>
        internal Dictionary<String, String> GetValues()
        {
            return _values.ToDictionary(i => i.Key, i => i.Value, StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The debugger shows the sorted key=value listing produced by ToString.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class RobCfgInstance
    {
        /// <summary>
        /// Attribute name to value text. Lookups use the comparer of the dictionary passed in, so
        /// key case sensitivity depends on the caller.
        /// </summary>
        private IReadOnlyDictionary<String, String> _values;

        /// <summary>
        /// Only stored and exposed here. Nothing in this class checks it.
        /// </summary>
        public Boolean ReadOnly { get; private set; }

        /// <summary>
        /// Internal, so instances come from the library. The values dictionary is kept by
        /// reference.
        /// </summary>
        internal RobCfgInstance(UInt64 id, IReadOnlyDictionary<String, String> values, Boolean readOnly)
        {
            _values = values;
            InstanceId = id;
            ReadOnly = readOnly;
        }

        public UInt64 InstanceId { get; private set; }

        /// <summary>
        /// Reads the attribute keyed exactly "Name". It returns null when there is none, for
        /// example for an instance whose map has no name entry.
        /// </summary>
        public String Name
        {
            get
            {
                String n;
                if (_values.TryGetValue("Name", out n))
                    return n;
                return null;
            }
        }

        /// <summary>
        /// Base lookup that the generic overload and the indexer both use. A missing attribute
        /// returns null.
        /// </summary>
        public String GetValue(String attribName)
        {
            String v;
            return _values.TryGetValue(attribName, out v) ? v : null;
        }

        /// <summary>
        /// Converts the attribute text to T. It returns defaultVal when the attribute is missing or
        /// empty, so an empty string never reaches the conversion.
        /// </summary>
        public T GetValue<T>(String attribName, T defaultVal = default(T))
        {
            var v = GetValue(attribName);
            // Treats an empty string the same as a missing attribute. For GetValue<int>("x", 5),
            // an absent or "" value returns 5.
            if (String.IsNullOrEmpty(v))
                return defaultVal;
            // Conversion uses the invariant culture, so "1.5" becomes 1.5 as a double whatever the
            // machine's locale. Text that cannot convert makes Convert.ChangeType throw, for
            // example FormatException.
            return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns an independent copy with case-insensitive keys. Keys in _values that differ only
        /// by case make ToDictionary throw ArgumentException.
        /// </summary>
        public Dictionary<String, String> GetValues()
        {
            return _values.ToDictionary(i => i.Key, i => i.Value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Indexer shorthand for GetValue, returning null for missing attributes.
        /// </summary>
        public String this[String attribName] => GetValue(attribName);

        /// <summary>
        /// Lists every attribute as key=value, sorted by key, so output stays stable however the
        /// dictionary orders its entries.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // OrderBy uses the default string comparer, which is culture-sensitive, not ordinal.
            foreach (var k in _values.Keys.OrderBy(x => x))
            {
                sb.Append(k);
                sb.Append('=');
                sb.Append(_values[k]);
                // Each pair ends with a space, so the result has a trailing space. For the pairs
                // Type=x and Name=r1 it returns "Name=r1 Type=x ". An empty map gives "".
                sb.Append(' ');
            }
            return sb.ToString();
        }
    }
}
