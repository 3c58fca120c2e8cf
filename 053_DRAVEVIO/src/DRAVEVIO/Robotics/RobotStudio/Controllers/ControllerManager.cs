using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.API.Internal;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Provides members to interact with controllers.
    /// </summary>
    public static class ControllerManager
    {
        #region Fields
        private static List<ControllerObjectReference> _controllers;     // Collection of controllers
        private static List<string> _pendingControllers;                 // Collection of pending connections
        static ControllerReferenceCollection _controllersCollection;     // Read-only view of the controllers
        static RecentControllerCollection _recentControllerCollection;   // Recent controllers collection
        static TransferRelationCollection _relations;                    // Managed transfer relationships
        static OnlineDataRecorder _onlineDataRecorder;
        static BuiltInDataRecorderSignals _builtInSignals;
        #endregion

        #region Events
        /// <summary>
        /// Event is raised when a controller is added through user interface.
        /// </summary>
        public static event ControllerReferenceChangedEventHandler ControllerAdded;
        /// <summary>
        /// Event is raised when a controller is removed through user interface.
        /// </summary>
        public static event ControllerReferenceChangedEventHandler ControllerRemoved;
        #endregion

        #region Contructor
        static ControllerManager()
        {
            // The static constructor builds the lists before any member is used, so the read-only
            // view created next wraps the same list that AddController and RemoveController
            // change.
            _pendingControllers = new List<string>();

            _controllers = new List<ControllerObjectReference>();
            _controllersCollection = new ControllerReferenceCollection(_controllers);
            _relations = new TransferRelationCollection();

            // Routes usage logging from the internal RobApi layer to the same UsageLogger this
            // class calls when a controller is added.
            InternalLoggerHelper.UsageLogCallback = UsageLogger.Log;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Provides access to the online data recording facility
        /// </summary>
        public static OnlineDataRecorder DataRecorder
        {
            // Created on first access and reused afterwards; the null check is not locked, so two
            // threads reading it at once could each create an instance.
            get { return _onlineDataRecorder ?? (_onlineDataRecorder = new OnlineDataRecorder()); }
        }

        /// <summary>
        /// Returns the built-in data recorder signals belonging to the robot motion domain.
        /// </summary>
        public static BuiltInDataRecorderSignals BuiltInDataRecorderSignals
        {
            // Built from DataRecorder, so reading this property also creates the recorder if it
            // does not exist yet.
            get { return _builtInSignals ?? (_builtInSignals = new BuiltInDataRecorderSignals(DataRecorder)); }
        }

        /// <summary>
        /// Controllers that are currently added.
        /// </summary>
        public static ControllerReferenceCollection ControllerReferences
        {
            get
            {
                return _controllersCollection;
            }
        }

        /// <summary>
        /// Provides access to the managed transfer relationships.
        /// </summary>
        public static TransferRelationCollection Relations => _relations;

        /// <summary>
        /// Collection of recently added controllers.
        /// </summary>
        public static RecentControllerCollection RecentControllers
        {
            get
            {
                if (_recentControllerCollection == null)
                    _recentControllerCollection = new RecentControllerCollection();
                return _recentControllerCollection;
            }
        }

        /// <summary>
        /// Gets a reference to the selected controller object.
        /// </summary>
        /// <remarks>
        /// The value is <b>null</b> if the current selection is not part of a controller object.
        /// </remarks>
        public static ControllerObjectReference SelectedControllerObject
        {
            // Falls back to the only controller when the selection says nothing, so a station with
            // one controller always yields it; with zero or several, the result is null.
            get
            {
                // Get single selected object
                ControllerObjectReference candidateControllerObject = GetControllerObject(Selection.SelectedObjects.SingleSelectedObject);

                if (candidateControllerObject != null)
                    return candidateControllerObject;

                // If single selected object is not a controller object, check if there is only one controller in the station
                else if (_controllersCollection.Count == 1)
                    return _controllersCollection[0];

                // Otherwise return null
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets a list of references to the selected controller objects.
        /// </summary>
        /// <remarks>
        /// The array is empty if the current selection is not part of a controller object.
        /// </remarks>		
        public static ControllerObjectReference[] SelectedControllerObjects =>
            Selection.SelectedObjects.Select(o => GetControllerObject(o)).OfType<ControllerObjectReference>().Distinct().ToArray();

        #endregion

        #region Public Methods
        /// <summary>
        /// returns whether the controller identified by the argument is the station controller.
        /// </summary>
        /// <returns>true if it is the station controller, false if not</returns>
        public static bool IsStationController(Guid systemId)
        {
            // SingleOrDefault throws if two controllers share a system id; the add methods refuse
            // duplicates to keep that from happening.
            var cr = _controllersCollection.SingleOrDefault(c => c.SystemId == systemId);

            return cr != null && cr.IsStationController;
        }

        /// <summary>
        /// returns whether the controller identified by the argument is the station controller.
        /// </summary>
        /// <returns>true if it is the station controller, false if not</returns>
        public static bool IsStationController(string systemId)
        {
            // Throws FormatException if the string is not a valid Guid, and ArgumentNullException
            // if it is null.
            return IsStationController(new System.Guid(systemId));
        }

        /// <summary>
        /// Notifies the listeners of the controller manager that a user interface of a controller shall be shown.
        /// </summary>
        /// <param name="url">The service base URL of the RobApi Web API</param>
        /// <returns>True if the URL was handled; false otherwise.</returns>
        public static bool ShowControllerUserInterface(string url)
        {
            return ControllerManagerInternal.RaiseShowControllerUI(url, null);
        }

        /// <summary>
        /// Notifies the listeners of the controller manager that a user interface of a controller shall be shown.
        /// </summary>
        /// <param name="url">The service base URL of the RobApi Web API</param>
        /// <param name="data">Additional URL-specific data (may be null)</param>
        /// <returns>True if the URL was handled; false otherwise.</returns>
        public static bool ShowControllerUserInterface(string url, object data)
        {
            return ControllerManagerInternal.RaiseShowControllerUI(url, data);
        }
        #endregion
        #region Private and Internal Methods
        /// <summary>
        /// A fresh read-only wrapper over the live list, so callers see later additions and
        /// removals without being able to change it.
        /// </summary>
        internal static ReadOnlyCollection<string> PendingControllerIds => new ReadOnlyCollection<string>(_pendingControllers);

        /// <summary>
        /// Adds an already connected controller without logging in; unlike the async overload it
        /// does not check pending connections or clear the controller list file name.
        /// </summary>
        internal static ControllerObjectReference AddController(RobControllerConnection conn, bool isStationController, bool stopWhenRemoved)
        {
            var systemId = conn.ControllerInfo.SystemId;

            // raise exception if controller systemId already exists
            if (_controllersCollection[systemId] != null)
                throw new ArgumentException("System already added");

            // Create new object reference associated to controller at address
            var ctrlRef = new ControllerObjectReference(systemId, isStationController, conn);
            // Only sets the flag when true, leaving whatever default the reference has otherwise.
            if (stopWhenRemoved)
                ctrlRef.StopWhenRemoved = true;

            // Add object reference to controller
            _controllers.Add(ctrlRef);
            // Subscribers hear about the controller before TransferHelper does, and only after it
            // is in the list, so handlers can find it through ControllerReferences.
            RaiseControllerAdded(ctrlRef);
            TransferHelper.ControllerAdded(ctrlRef);

            UsageLogger.Log("AddedController", systemId, conn.ControllerInfo.Type.ToString(), conn.ControllerInfo.RobotWareVersion.ToString());

            return ctrlRef;
        }

        /// <summary>
        /// Adds a controller to the collection.
        /// </summary>
        /// <param name="systemId">The system id of the controller.</param>
        /// throws ArgumentException if the controller is already being connected.
        internal static async Task<ControllerObjectReference> AddController(string systemId, bool localClient = false, bool lowBandWidth = false)
        {
            // raise exception if systemId is already being connected or if a controller with the same systemId exists
            if (_pendingControllers.Contains(systemId) || _controllersCollection[systemId] != null)
                throw new ArgumentException("System already added");

            // Marks the id as in progress across the awaits below, so a second call for the same
            // id throws instead of opening a second connection.
            _pendingControllers.Add(systemId);
            RobControllerConnection conn = null;
            ControllerObjectReference ctrlRef = null;
            try
            {
                try
                {
                    // Attempt to connect
                    conn = await RobControllerConnection.Connect(systemId);
                    conn.LowBandwidthConnection = lowBandWidth;
                    var creds = localClient ? RobCredentials.DefaultLocal : RobCredentials.Default;
                    // Repeats login until it succeeds; the only way out without success is an
                    // exception, rethrown when the error is not a bad account or password or when
                    // no handler supplies new credentials.
                    while (true)
                    {
                        try
                        {
                            await ControllerManagerInternal.Login(conn, creds);
                            break;
                        }
                        catch (RobApiException robex)
                        {
                            if (robex.RobHResult != RobHResult.SYS_CTRL_E_INVALID_PASSWD)
                                throw;
                            // Handlers get the connection and the last user name tried, and set
                            // Handled plus new credentials to trigger another attempt.
                            var ccea = new InvalidLoginEventArgs(conn, creds.UserName);
                            ControllerManagerInternal.RaiseInvalidLogin(ccea);
                            if (!ccea.Handled)
                                throw;
                            // Keeps the Local flag of the first credentials, so a retry stays
                            // local or remote as chosen by localClient.
                            creds = new RobCredentials(ccea.UserName, ccea.Password, creds.Local);
                        }
                    }

                    // Create new object reference associated to controller at address
                    ctrlRef = new ControllerObjectReference(systemId, false, conn);

                    // Add object reference to controller
                    _controllers.Add(ctrlRef);
                    // Clearing the file name marks the controller list as changed from any saved
                    // list.
                    ControllerManagerInternal.ControllerListFileName = null;
                    RaiseControllerAdded(ctrlRef);
                    TransferHelper.ControllerAdded(ctrlRef);

                    UsageLogger.Log("AddedController", systemId, conn.ControllerInfo.Type.ToString(), conn.ControllerInfo.RobotWareVersion.ToString());
                }
                catch
                {
                    // Any failure after connecting, including a refused login, closes the
                    // connection so it does not leak; conn is still null if Connect itself threw.
                    if (conn != null)
                        await conn.DisposeAsync();
                    throw;
                }
            }
            finally
            {
                // Runs on success and on failure, so a failed attempt does not block later
                // attempts for the same id.
                _pendingControllers.Remove(systemId);
            }

            return ctrlRef;
        }

        /// <summary>
        /// Removes the controller from the list first, so event handlers and the transfer helper
        /// already see it as gone before the connection is closed.
        /// </summary>
        internal static async Task RemoveController(ControllerObjectReference ctrl)
        {
            _controllers.Remove(ctrl);
            // Removing the station controller leaves the controller list file name as it was.
            if (!ctrl.IsStationController)
                ControllerManagerInternal.ControllerListFileName = null;

            ControllerRemoved?.Invoke(null, new ControllerReferenceChangedEventArgs(ctrl));

            TransferHelper.ControllerConnectionStateChanged(ctrl);

            await DisposeController(ctrl);
        }

        private static async Task DisposeController(ControllerObjectReference ctrl)
        {
            var conn = ctrl.RobControllerConnection;
            
            // Release mastership if the controller is reachable
            if (conn.IsConnected && conn.GetRetained() != null && conn.GetRetained().State.ControllerState != RobControllerState.Unknown)
                await conn.GetRobServices().ReleaseAllMastership();

            // Established connection
            var wasConnected = conn.IsConnected;

            // Waits at most 2000 ms for the connection to close; if it takes longer, the method
            // goes on and the close keeps running in the background.
            await Task.WhenAny(DisposeConnection(ctrl.RobControllerConnection), Task.Delay(2000));

            // Cleared even if closing timed out, so this reference never hands out the old
            // connection again.
            ctrl.RobControllerConnection = null;

            // Stopping controller
            if (ctrl.StopWhenRemoved & wasConnected)
            {
                try
                {
                    // Errors from stopping are swallowed so removal always completes.
                    await RobVcFactory.StopVC(ctrl.SystemId, false);
                }
                catch { }
            }
        }


        private static async Task DisposeConnection(RobControllerConnection connection)
        {
            try
            {
                await connection.DisposeAsync();
            }
            catch (Exception ex)
            {
                // Logs instead of rethrowing, so a failed close cannot fault the WhenAny above or
                // abort removal.
                ApplicationLogger.LogException(ex, false);
            }
        }

        /// <summary>
        /// Maps a selected item to its controller: the item itself, or the added controller whose
        /// id string equals the item's system id; anything else, including null, gives null.
        /// </summary>
        static ControllerObjectReference GetControllerObject(object sel)
        {
            if (sel is ControllerObjectReference c) return c;
            if (sel is IHasSystemId itf)
            {
                return _controllersCollection.FirstOrDefault(cr => cr.SystemIdString == itf.SystemId);
            }
            return null;
        }

        private static void RaiseControllerAdded(ControllerObjectReference ctrlRef)
        {
            try
            {
                // Handler exceptions are logged rather than thrown, so a faulty subscriber cannot
                // undo an add that has already updated the list.
                ControllerAdded?.Invoke(null, new ControllerReferenceChangedEventArgs(ctrlRef));
            }
            catch (Exception ex)
            {
                Logger.AddMessage(new ExceptionLogMessage("Error in event handler", ex));
            }
        }

        #endregion
    }
}
