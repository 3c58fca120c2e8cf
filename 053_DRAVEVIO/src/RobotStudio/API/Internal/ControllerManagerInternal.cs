/*
 * Gives internal callers static access to the controller manager: adding and removing controllers,
 * resolving slash-separated object URLs to controller object references, logging in, and one-time
 * persistence setup. Events are raised with a null sender. UI and credential prompts go to
 * subscribers of ShowControllerUI and InvalidLogin, or to ConfirmLocalClientHandler. In an object
 * URL, the first segment selects the controller, and the second segment plus the segment count
 * select the object type; the controller then resolves the rest. Shared static state is the
 * controller list file name and a flag that keeps persistence registration to a single run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.Math;
using DRAVEVIO.Robotics.RobotStudio;
using DRAVEVIO.Robotics.RobotStudio.Controllers;
using RobotStudio.API.Persistence;
using RobotStudio.Services.RobApi;

#pragma warning disable 1591

namespace RobotStudio.API.Internal
{
	#region EventArgs

	/// <summary>
	/// Event data for ShowControllerUI; a handler sets Handled to tell RaiseShowControllerUI that
	/// it showed the URL.
	/// </summary>
	public class ShowControllerUIEventArgs : EventArgs
	{
		public ShowControllerUIEventArgs(string url, object data)
		{
			Url = url;
			Data = data;
		}

		public bool Handled { get; set; }
		public string Url { get; private set; }
		public object Data { get; private set; }
	}

	/// <summary>
	/// UserName and Password are both settable, so an InvalidLogin handler can hand back
	/// credentials through this same object.
	/// </summary>
	[CLSCompliant(false)]
	public class InvalidLoginEventArgs : EventArgs
	{
		internal InvalidLoginEventArgs(RobControllerConnection conn, string userName)
		{
			Connection = conn;
			UserName = userName;
		}

		public RobControllerConnection Connection { get; private set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool Handled { get; set; }
	}

	#endregion

    [CLSCompliant(false)]
    public static class ControllerManagerInternal
    {
        public static event EventHandler<ShowControllerUIEventArgs> ShowControllerUI;
        public static event EventHandler<InvalidLoginEventArgs> InvalidLogin;

        static string _controllerListFileName;
        static bool _persistenceInitialized;
        public static event EventHandler ControllerListFileNameChanged;

        /// <summary>
        /// Called during a local login to an RC controller that lacks the SOSAF option; it returns
        /// the cancellation token and the int callback that Login passes on to the connection. It
        /// is invoked with no null check, so it must be assigned before such a login.
        /// </summary>
        public static Func<Tuple<System.Threading.CancellationToken, Action<int>>> ConfirmLocalClientHandler { get; set; }

        /// <summary>
        /// Handlers run synchronously with a null sender; the caller reads any credentials or
        /// Handled flag they set back from args.
        /// </summary>
        public static void RaiseInvalidLogin(InvalidLoginEventArgs args)
        {
            if (InvalidLogin != null)
                InvalidLogin(null, args);
        }

		public static string ControllerListFileName
        {
            get { return _controllerListFileName; }
            // Raises ControllerListFileNameChanged only when the new value differs by ordinal
            // string comparison, so assigning the same name twice raises nothing.
            set
            {
                if (_controllerListFileName != value)
                {
                    _controllerListFileName = value;
                    if (ControllerListFileNameChanged != null)
                        ControllerListFileNameChanged(null, EventArgs.Empty);
                }
            }
        }

        public static ControllerObjectReference AddVirtualController(RobControllerConnection conn, bool isStationController, bool stopWhenRemoved)
        {            
            return ControllerManager.AddController(conn, isStationController, stopWhenRemoved);
        }

        /// <summary>
        /// Returns null when no controller with this system id is registered; otherwise the
        /// controller resolves relativeUrl and may create the reference when createIfNotExists is
        /// true.
        /// </summary>
        public static ControllerObjectReference GetObjectReference(Guid systemId, ControllerObjectType type, string relativeUrl,bool createIfNotExists=true)
        {
            var ctrl = ControllerManager.ControllerReferences[systemId];
            if (ctrl == null)
                return null;

            return ctrl.GetObjectReference(type, relativeUrl,createIfNotExists);
        }

        public static ControllerObjectReference GetObjectReference(string url, bool createIfNotExists = true)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            // Empty entries are dropped, so leading, trailing or doubled slashes do not change the
            // segment count.
            string[] parts = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // Get "controller" from first element;

            var ctrlRef = ControllerManager.ControllerReferences[parts[0]];

            if (ctrlRef == null)
                return null;

            if (parts.Length == 1)
                return ctrlRef;

            // Example: "Ctrl/RAPID/T_ROB1/Main" has four parts, so it maps to Module, and urlRest
            // is "RAPID/T_ROB1/Main". The search starts at index 1, so a single leading slash is
            // skipped and the cut falls after the controller segment.
            string urlRest = url.Substring(url.IndexOf('/', 1) + 1);

            ControllerObjectType type;
            // The second segment picks the object family and the segment count picks the level; an
            // unknown family or a path that is too deep returns null.
            switch (parts[1])
            {
                case "RAPID":
                    if (parts.Length == 2)
                        type = ControllerObjectType.RAPID;
                    else if (parts.Length == 3)
                        type = ControllerObjectType.Task;
                    else if (parts.Length == 4)
                        type = ControllerObjectType.Module;
                    else if (parts.Length == 5)
                        type = ControllerObjectType.Routine;
                    else
                        return null;
                    break;

                case "IOSYSTEM":
                    if (parts.Length == 2)
                        type = ControllerObjectType.IOSystem;
                    else if (parts.Length == 3)
                        type = ControllerObjectType.IOBus;
                    else if (parts.Length == 4)
                        type = ControllerObjectType.IOUnit;
                    else if (parts.Length == 5)
                        type = ControllerObjectType.IOUnitModule;
                    else
                        return null;
                    break;

                case "CONFIG":
                    if (parts.Length == 2)
                        type = ControllerObjectType.ConfigDatabase;
                    else if (parts.Length == 3)
                        type = ControllerObjectType.ConfigDomain;
                    else
                        return null;
                    break;

                // Event logs accept any depth, and the whole remainder is passed on as the
                // relative URL.
                case "EVENTLOGS":
                    type = ControllerObjectType.EventLog;
                    break;

                case "VISIONSYSTEM":
                    if (parts.Length == 2)
                        type = ControllerObjectType.VisionSystem;
                    else if (parts.Length == 3)
                        type= ControllerObjectType.Camera;
                    else
                        return null;
                    break;

                default:
                    return null;
            }

            // Resolves through the Guid overload, using the system id of the controller found
            // above.
            return ControllerManagerInternal.GetObjectReference(ctrlRef.SystemId, type, urlRest, createIfNotExists);
        }

        public static Task RemoveStationController(ControllerObjectReference ctrl)
        {            
            return ControllerManager.RemoveController(ctrl);
        }

        /// <summary>
        /// Gets a collection of online controllers added to the controller manager.
        /// </summary>
        public static IEnumerable<ControllerObjectReference> OnlineControllerReferences
        {
            get
            {
                // The filter is lazy, so each enumeration shows the controllers present at that
                // moment.
                return ControllerManager.ControllerReferences.Where(c => !c.IsStationController);
            }
        }


        public static RobControllerConnection GetRobControllerConnection(this ControllerObjectReference ctrl)
        {
            return ctrl.RobControllerConnection;
        }

        /// <summary>
        /// Returns false when there are no subscribers; otherwise returns whatever the handlers
        /// left in Handled.
        /// </summary>
        internal static bool RaiseShowControllerUI(string url, object data)
        {
            if (ShowControllerUI != null)
            {
                var args = new ShowControllerUIEventArgs(url, data);
                ShowControllerUI(null, args);
                return args.Handled;
            }
            return false;
        }

        /// <summary>
        /// Also counts controllers whose add is still pending, matched by the braced "B" form of
        /// the id. This lookup is case-sensitive, so the id is upper-cased as AddController passes it.
        /// </summary>
        public static bool IsControllerAdded(Guid systemId)
        {
            string id = systemId.ToString("B").ToUpperInvariant();
            return ControllerManager.ControllerReferences[systemId] != null || ControllerManager.PendingControllerIds.Contains(id);
        }

        public static Task<ControllerObjectReference> AddController(Guid systemId, bool localClient, bool lowBandwidth)
        {
            // The id is passed as an upper-cased braced GUID, the same form IsControllerAdded
            // looks for among the pending ids.
            return ControllerManager.AddController(systemId.ToString("B").ToUpperInvariant(), localClient, lowBandwidth);
        }

        public static async Task Login(RobControllerConnection conn, RobCredentials creds)
        {
            // Only local credentials on an RC controller take this branch; every other login uses
            // the plain overload.
            if (creds.Local && conn.ControllerInfo.Type == RobCtrlType.RC)
            {
                // If the SOSAF option is present, login runs with no cancellation and no callback;
                // otherwise the confirmation handler supplies both.
                if (await conn.IsOptionPresent("SOSAF"))
                {
                    await conn.Login(creds, default(System.Threading.CancellationToken), null);
                }
                else
                {
                    var confirm = ConfirmLocalClientHandler();
                    await conn.Login(creds, confirm.Item1, confirm.Item2);
                }
            }
            else
            {
                await conn.Login(creds);
            }
        }

        public static void InitPersistence()
        {
            if (_persistenceInitialized)
                return;

            // The flag is set before registering, so a second call returns at once even if
            // registration threw.
            _persistenceInitialized = true;
            PimTypeManager.RegisterAssembly(Assembly.GetExecutingAssembly());
        }
    }
}
