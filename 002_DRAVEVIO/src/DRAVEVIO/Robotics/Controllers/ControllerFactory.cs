using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Runtime.Versioning;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers
{
	/// <summary>
	/// Represents an exception thrown when a controller could not be created.
    /// This is how controller exceptions are thrown and should be handled by client. 
	/// <example> For example as below:
    /// <code language="C#">
    ///   try
    ///   {
    ///       ControllerInfo[] infos = ControllerInfo.GetAvailableControllers(ControllerSearchOptions.Udp, 5);
    ///       using (Controller controller = ControllerFactory.CreateFrom(infos[0]))
    ///       {
    ///            Console.WriteLine(&quot;Created a controller object to &quot; + controller.SystemName);
    ///       }
    ///   }
    ///   catch (BaseException ex)
    ///   {
    ///       Console.WriteLine(&quot;Problems occurred when creating a controller object&quot;);
    ///       Console.WriteLine(ex.Message);
    ///   }
    /// </code>
    /// </example>
    /// </summary>
    [Serializable()]
    public class FactoryFailedException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FactoryFailedException"/> class.
        /// </summary>
        public FactoryFailedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FactoryFailedException"/> 
        /// class, with a specified error message.
        /// </summary>
        /// <param name="message">The specified error message.</param>
        public FactoryFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FactoryFailedException"/>
        /// class, with a specified error message and a reference to the inner exception 
        /// that is the cause of this exception.
        /// </summary>
        /// <param name="message">The specified error message.</param>
        /// <param name="innerException">The inner exception.</param>
        public FactoryFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FactoryFailedException"/>
        /// class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that
        /// holds the serialized object data about the exception being
        /// thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that
        /// contains contextual information about the source or destination.</param>
        protected FactoryFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A static class that is responsible for creating controller objects.
    /// </summary>
    public sealed class ControllerFactory
    {
        /// <summary>
        /// Disables the constructor.
        /// </summary>
        private ControllerFactory()
        {
            // To be safe, leave this constructor empty. For one thing, that will
            // always make the factory class static, which was what was intended.
            // Also, if some day in the future, the ControllerFactory was not
            // static, then it would be a serious error to allow it to be constructed
            // implicitly.
        }

        /// <summary>
        /// Creates an instance of the <see cref="Controller"/> class, using the
        /// specified controller connection information.
        /// </summary>
        /// <param name="info">Controller connection information stored
        /// in a <see cref="ControllerInfo"/> instance.</param>
        /// <returns>A Controller instance.</returns>
        /// <exception cref="ControllerOperationFailedException">Failed to create Controller instance.</exception>
        [Obsolete("Use Controller.Connect()")]
        public static Controller CreateFrom(ControllerInfo info)
        {
            // Virtual controllers are flagged RunVirtual here. The property passed along the chain
            // never reaches Connect below, though.
            return CreateFrom(info, info.IsVirtual ? ControllerFactoryProperty.RunVirtual : ControllerFactoryProperty.Undefined);
        }

        [Obsolete("Use Controller.Connect()")]
        public static Controller CreateFrom(ControllerInfo info, ControllerFactoryProperty property)
        {
            // Defaults to validating the server certificate.
            return CreateFrom(info, property, true);
        }

        [Obsolete("Use Controller.Connect()")]
        public static Controller CreateFrom(ControllerInfo info, ControllerFactoryProperty property, bool validateServerCertificate)
        {
            // The identifier is formatted only when verbose tracing is on, so the formatting cost
            // is skipped otherwise.
            if (CapiConfig.TraceSwitch.TraceVerbose)
            {
                Trace.WriteLine(FormatControllerId(info.SystemId), "[ControllerFactory.CreateFrom]");
            }
            // The connection type is left Undefined, so Connect picks it.
            return Controller.Connect(info, ConnectionType.Undefined, validateServerCertificate);
        }

        /// <summary>
        /// Formats a Guid as a controller Id: a leading slash followed by the
        /// upper-case Guid string in curly brackets.
        /// </summary>
        /// <param name="id">The controller Guid.</param>
        /// <returns>The formatted controller Id.</returns>
        public static string FormatControllerId(Guid id)
        {
            // "B" parameter gives us standard guid string with included curly brakets
            string name = id.ToString("B", CultureInfo.InvariantCulture);
            // An example: the empty-looking Guid form becomes "/{" plus 32 upper-case hex digits
            // with dashes, then "}". Upper-casing makes ids compare equal regardless of how the
            // input was cased.
            return "/" + name.ToUpper(CultureInfo.InvariantCulture);
        }

        [Obsolete("Use System id instead of IP address", false)]
        public static string FormatControllerId(IPAddress address)
        {
            return FormatControllerId(address.ToString());
        }

        public static string FormatControllerId(ControllerInfo info)
        {
            return FormatControllerId(info.SystemId);
        }

        internal static string FormatControllerId(string id)
        {
            // Invariant upper-casing avoids culture-specific mappings, such as the Turkish dotted
            // i, that would change ids.
            string upperId = id.ToUpper(CultureInfo.InvariantCulture);
            Guid guid;
            // Any string that parses as a Guid, in any of its accepted formats, is normalized to
            // the braced form. So "abc…" with dashes and "{ABC…}" give the same id.
            if (Guid.TryParse(upperId, out guid))
            {
                return FormatControllerId(guid);
            }
            // Non-Guid ids get exactly one leading slash. An id already starting with "/" is
            // returned upper-cased but otherwise unchanged.
            if (upperId.StartsWith("/"))
            {
                return upperId;
            }
            return "/" + upperId;
        }
    }
}
