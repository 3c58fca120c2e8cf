using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

namespace DRAVEVIO.Robotics.Controllers {
    /// <summary>
    /// Coordinates one backup or restore at a time on the bound controller. Every setter goes
    /// through CheckState, so settings cannot change while an asynchronous operation is pending.
    /// </summary>
    public class BackupManager : SDKControllerBoundBase {
		/// <summary>The extension for backup archives</summary>
		private const string Extension = ".rzo";

		/// <summary>The controller adapter.</summary>
		private Adapters.ControllerAdapter _adapter;

		/// <summary>Cached backup directory</summary>
		private string _backupDir;

		/// <summary>Delegate for async operations.</summary>
		private ExecuteCallback _call;

		/// <summary>Controls if file transfers are required.</summary>
		private bool _transfer;

		/// <summary>The file system internal.</summary>
		private FileSystemInternal _fileSystem;

		/// <summary>Current backup operation state.</summary>
		private bool _finished;

		/// <summary>The restore "ignore mismatches" mask.</summary>
		private RestoreIgnores _ignore;

		/// <summary>The restore content mask.</summary>
		private RestoreIncludes _includes;

		/// <summary>Local folder to transfer backup archive to/from.</summary>
		private DirectoryInfo _localdir;

		/// <summary>Local name of backup archive to transfer.</summary>
		private string _localName;

		/// <summary>Controls if the backup directory should be removed after the operation.</summary>
		private bool _removeBackup;

		/// <summary>For logging purposes.</summary>
		private string _cat = "BackupManager";

		
		/// <summary>Backup complete event for sync operation.</summary>
		private System.Threading.AutoResetEvent _complete = new System.Threading.AutoResetEvent( false );
		/// <summary>Access serializer</summary>
		private object _sync = new object();

		/// <summary>Trace switch for diagnostics</summary>
		private TraceSwitch _trace = new TraceSwitch( "BackupManager", string.Empty );

		/// <summary>
		/// Backup operation.
		/// </summary>
        [Flags]
		private enum OperationContext {
            /// <summary>Unspecified.</summary>
			None = 0,
			/// <summary>Backup operation</summary>
			Backup = 1,
			/// <summary>Restore operation</summary>
			Restore = 2,
		}

		/// <summary>
		/// Async callback delegate definition
		/// </summary>
		private delegate void ExecuteCallback( OperationContext ctx );

		/// <summary>
		/// Initializes a new instance of the BackupManager class 
		/// </summary>
		public BackupManager( Controller controller ) : base( controller ) {
            // The adapter and file system come from the internal controller. The adapter is
            // released in Dispose, and Compress and Decompress need it.
            _adapter = InternalController.ControllerAdapter;
			_fileSystem = InternalController.FileSystem;
			// The transfer folder defaults to the process working directory as it is when the
			// manager is constructed.
			_localdir = new DirectoryInfo( Directory.GetCurrentDirectory() );
			_localName = string.Empty;

			// These defaults restore everything, ignore no mismatches and transfer the archive.
			_includes = RestoreIncludes.All;
			_ignore = RestoreIgnores.None;
			_transfer = true;
		}

		/// <summary>Backup manager finalizer</summary>
		~BackupManager() {
			Dispose( false );
		}
          
		/// <summary>
		/// Gets the path to the controller backup directory for
		/// the current controller
		/// </summary>
		public string BackupDirectory {
			get {
				// The directory is resolved once and cached, so later changes to the controller
				// environment are not picked up.
				if( _backupDir == null ) {
					_backupDir = GetBackupDirectory( Controller );
				}
				return _backupDir;
			}
		}

		/// <summary>
		/// Gets the default file extension used by this manager
		/// </summary>
		public string DefaultExtension {
			get { return Extension; }
		}

		/// <summary>
		/// Gets or sets the restore mask used to specify
		/// mismatches to ignore during the restore process
		/// </summary>
		public RestoreIgnores IgnoredMismatches {
			get { return _ignore; }
			set {
				CheckState();
				// Verify widens a mask that has both flags set to All, so the value read back may
				// differ from the value set.
				_ignore = Verify( value );
			}
		}

		/// <summary>
		/// Gets or sets the restore mask used to specify content
		/// to restore from the backup archive.
		/// </summary>
		public RestoreIncludes Includes {
			get { return _includes; }
			set {
				CheckState();
				// Any value other than one that includes both Configuration and Modules is
				// rejected. A valid value is always stored as All.
				_includes = Verify( value );
			}
		}

		/// <summary>
		/// Checks if a backup operation is in progress.
		/// </summary>
		public bool InProgress {
			// The backup flag is read inside the controller context.
			get { using( CurrentContext ) return Controller.BackupInProgress; }
		}

		/// <summary>
		/// Gets or sets the local directory used for storing and locating backup
		/// archives during transfer to or from the controller.
		/// </summary>
		public DirectoryInfo LocalDirectory {
			get { return _localdir; }
			set {
				CheckState();
				if( value == null ) throw new ArgumentNullException( "value" );
				// Only an existing directory is accepted, so a later Combine with LocalName points
				// into a real folder.
				if( value.Exists ) _localdir = value;
				else throw new DirectoryNotFoundException( value.FullName );
			}
		}

		/// <summary>
		/// Gets or sets the local name of the backup archive
		/// </summary>
		public string LocalName {
			get { return _localName; }
			set {
				CheckState();
				// The name is checked before it is stored. An empty LocalName is only ever the
				// constructor default, and a backup then fills it in from the generated name.
				Argument.CheckString( value, "value" );
				_localName = value;
			}
		}

		/// <summary>
		/// Gets or sets the flag controlling if remote backup directory
		/// should be removed after the operation.
		/// </summary>
		public bool RemoveBackupDirectory {
			get { return _removeBackup; }
			set {
				CheckState();
				_removeBackup = value;
			}
		}

		/// <summary>
		/// Gets or sets if transfer of backup archive is needed.
		/// </summary>
		/// <remarks>
		/// If set, the backup archive is compressed on the controller and downloaded
		/// after the operation; for restore the archive is uploaded and unpacked first.
		/// If the localname is set to non-empty the transfer archive will be stored 
		/// at localdir/localname.
		/// </remarks>
		public bool TransferBackup {
			get { return _transfer; }
			set {
				CheckState();
				_transfer = value;
			}
		}

		/// <summary>
		/// Starts a backup operation using the current settings.
		/// </summary>
		/// <remarks>
		/// Current backup name is based on date and time, it follows the format
		/// yyMMdd-HHmmss (Year, Month, Day).
		/// </remarks>
		public void Backup() {
			// Without a prior BeginBackup this runs synchronously and blocks until the controller
			// reports completion.
			using(CurrentContext) {
				CheckState();
				Execute( OperationContext.Backup );
			}
		}

		/// <summary>
		/// Starts an asynchronous backup operation.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="state">The state of the asynchronous operation.</param>
		/// <returns></returns>
		public IAsyncResult BeginBackup( AsyncCallback callback, object state ) {
			using(CurrentContext) {
				lock( _sync ) {
					CheckState();
					// Setting _call marks the manager as busy. CheckState and the setters fail
					// from here until EndBackup clears it.
					_call = AsyncExecute;
					// The delegate BeginInvoke runs AsyncExecute on a thread-pool thread.
					return _call.BeginInvoke( OperationContext.Backup, callback, state );
				}
			}
		}

		/// <summary>
		/// Waits for asynchronous operation to complete, returning exceptions
		/// if they occurred.
		/// </summary>
		/// <param name="result">The result.</param>
		public void EndBackup( IAsyncResult result ) {
			using(CurrentContext) {
				lock( _sync ) {
					if( _call != null ) {
						try {
							// EndInvoke rethrows any exception from the worker. _call is cleared
							// in finally, so a failed operation still frees the manager.
							_call.EndInvoke( result );
						}
						finally {
							_call = null;
						}
					}
					else {
						// Calling EndBackup with no pending BeginBackup, or calling it twice, is
						// an error.
						throw new InvalidOperationException();
                    }
				}
			}
		}

		/// <summary>Clear all backups from the backup directory</summary>
		public void ClearBackupDirectory() {
			using(CurrentContext) {
				CheckState();
				// "." and ".." come back in the listing and are skipped, so that only real backup
				// folders are removed.
				foreach(ControllerFileEntry e in ListBackupDirectory()) {
					if(e.IsDirectory &&
					   e.Name != "." &&
					   e.Name != "..") {
						// The recursive remove deletes every backup folder, including its
						// contents.
						InternalController.FileSystem.RemoveDirectory(e.Path, true);
					}
				}
			}
		}

		/// <summary>
		/// Gets a list of backups on the controller
		/// </summary>
		/// <returns>A collection of backup objects</returns>
		public Backup[] GetBackups() {
			using(CurrentContext) {
				CheckState();

				// get list of backups on the controller
                List<ControllerFileEntry> entries = ListBackupDirectory();
                Stack<Backup> stack = new Stack<Backup>();

				// skip Unix relative paths
				for( int i = 0; i < entries.Count; i++ ) {
					string name = entries[i].Name;
					if( entries[i].IsDirectory && name != ".." && name != "." ) {
						try {
							// A folder without a readable BACKINFO/system.guid is traced and left
							// out rather than failing the whole listing.
							Guid id = GetSystemId( entries[i].Path );
							Backup backup = new Backup( name, id );
							stack.Push( backup );
						}
						catch( Exception ex ) {
							CapiDebug.TraceException( ex, "[BackupManager.GetBackups()]" );
                        }
					}
				}
				// map to a backup array
				Backup[] backups = new Backup[ stack.Count ];
				// Popping the stack reverses the listing order. For example, entries A, B, C come
				// back as C, B, A.
				for( int j = 0; j < backups.Length; j++ ) {
					backups[j] = stack.Pop();
				}
				return backups;
			}
		}

		/// <summary>
		/// Gets the backup directory.
		/// </summary>
		/// <param name="controller">The controller.</param>
		/// <returns></returns>
		public static string GetBackupDirectory( Controller controller ) {
			if( controller == null ) throw new ArgumentNullException("controller");

			// A trailing slash is added so that ExecuteRestore can append a name by plain
			// concatenation.
			return FileSystemPath.EnsureCtrlPathFormat(controller.InternalController.Environment.Backup) + "/";
        }

		/// <summary>
		/// Restores the controller using the current settings.
		/// </summary>
		public void Restore() {
			using(CurrentContext) {
				CheckState();
				Execute( OperationContext.Restore );
			}
		}

		/// <summary>
		/// Restores the controller using the current settings.
		/// </summary>
		/// <param name="localName">Name of the backup file</param>
		public void Restore( string localName ) {
			LocalName = localName;
			Restore();
		}

		/// <summary>
		/// Restores the controller using the current settings.
		/// </summary>
		/// <param name="localDir">The directory</param>
		/// <param name="localName">Name of the backup file</param>
		public void Restore( string localDir, string localName ) {
			// The string overload goes through the LocalDirectory setter, so a missing folder
			// throws DirectoryNotFoundException.
			Restore( new DirectoryInfo( localDir ), localName );
		}

		/// <summary>
		/// Restores the controller using the current settings.
		/// </summary>
		/// <param name="localDir">The directory</param>
		/// <param name="name">Name of the backup file</param>
		public void Restore( DirectoryInfo localDir, string name ) {
			LocalDirectory = localDir;
			LocalName = name;
			Restore();
		}

		/// <summary>
		/// Restores the controller using the current settings.
		/// </summary>
		/// <param name="file">The file with path information to the backup</param>
		public void Restore( FileInfo file ) {
			// file.Directory and file.Name are taken from the path; the file itself need not exist
			// yet.
			Restore( file.Directory, file.Name );
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"><c>true</c> to dispose.</param>
		protected override void Dispose(bool disposing) {
			// The field is cleared before disposing, so a repeated Dispose does not dispose the
			// adapter twice.
			if(disposing && (_adapter != null)) {
                Adapters.ControllerAdapter adapter = _adapter;
				_adapter = null;
				((IDisposable)adapter).Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Asynchronous execute
		/// </summary>
		/// <param name="ctx"></param>
		private void AsyncExecute( OperationContext ctx ) {
			using(CurrentContext) {
				Execute( ctx );
			}
		}

		/// <summary>
		/// Perform backup operation at the specified path
		/// </summary>
		/// <param name="path">The controller backup directory</param>
		/// <param name="ctx">The operation context</param>
		private void Backup( string path, OperationContext ctx ) {
			// The subscription is made before the backup starts, so a fast completion event is not
			// missed. Unsubscribing in finally keeps handlers from piling up across calls.
			SubscribeBackup();
			try {
                Controller.Backup( path );
				WaitComplete();
			}
			finally {
				UnsubscribeBackup();
			}
		}

		/// <summary>
		/// Compress the files at the specified path to
		/// internal temporary file using the controller runtime.
		/// </summary>
		/// <param name="param">The parameter.</param>
		/// <returns></returns>
		private string Compress( string param ) {
			return _adapter.CompressToTemp( param );
		}

		/// <summary>Check that we're not in async mode.</summary>
		private void CheckState() {
			lock( _sync ) {
				if( _call != null ) {
					throw new InvalidOperationException();
                }
			}
		}

		/// <summary>Check that path is not occupied</summary>
		private void CheckRemotePath( string path ) {
            // An empty scope name is passed. The scope wraps the existence check only.
            FileSystem fs = Controller.FileSystem;
            using(FileSystemScope scope = new FileSystemScope(fs, string.Empty))
            {
                if(fs.FileExists(path))
                {
                    // controller time-based generated name already exists
                    throw new BackupException( string.Format(
                        Properties.Resources.BackupPathAlreadyExist, path) );
                }
            }
        }

		/// <summary>Perform the operation with the specified context.</summary>
		/// <param name="ctx">The operation context.</param>
		private void Execute( OperationContext ctx ) {
			// Any context other than Backup is treated as a restore.
			Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Starting: {0}", ctx.ToString() ), _cat );
			if( OperationContext.Backup == ctx ) ExecuteBackup( _fileSystem, ctx );
			else ExecuteRestore( _fileSystem, ctx );
		}
		
		/// <summary>
		/// Executes the backup operatation with the current settings.
		/// </summary>
		/// <returns></returns>
        private string ExecuteBackup( FileSystemInternal fs, OperationContext ctx )
        {
            string name = GenerateName();
            string path = FileSystemPath.Combine( BackupDirectory, name );
			string tname = string.Empty;
            Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Backup: {0}", path ), _cat );
            try
            {
                // The name has one-second resolution, so two backups within the same second
                // collide here and fail instead of overwriting.
                CheckRemotePath( path );
                Backup( path, ctx );

                if( _transfer )
                {
					// The compressed archive is a temporary file on the controller. The finally
					// block removes it whether or not the download succeeds.
					tname = Compress( path );
					Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Compress: {0}", tname ), _cat );
                    FileInfo temp = InternalController.FileSystem.DownloadToTemp( tname );
					Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Download: {0}", temp.FullName ), _cat );
					string local = GetLocalPath( name );
                    // MoveTo throws if the local target already exists. The catch block then
                    // removes the new remote backup.
                    temp.MoveTo( local );
					Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Move: {0}", local ), _cat );
                }

                if( _removeBackup )
                {
                    // The remote copy is removed only after a successful download when transfer is
                    // on.
                    fs.RemoveDirectory( path, true );
					Trace.WriteLineIf( _trace.TraceVerbose, "Removing backup directory" );
                }
            }
            catch
            {
                // remove the remote backup directory
                try
                {
                    // On any failure the partly written remote backup is removed before the
                    // exception is rethrown. Cleanup errors are swallowed so that they do not mask
                    // the original exception.
                    if( fs.FileExists( path ) ) fs.RemoveDirectory( path, true );
                }
				catch {
					// cleanup only, failures are ignored
				}
                throw;
            }
			finally {
				try {
					// When the failure came before compression, tname is still empty. The removal
					// failure that follows is swallowed.
					if( _transfer ) fs.RemoveFile( tname );
				}
				catch {
					// cleanup only, failures are ignored
                }
            }
            return path;
        }


		/// <summary>
		/// Executes the restore operatation with the current settings.
		/// </summary>
		/// <returns></returns>
        private string ExecuteRestore( FileSystemInternal fs, OperationContext ctx )
        {
            // The remote folder name is the archive name without extension. For example,
            // 230101-120000.rzo restores from BackupDirectory + "230101-120000".
            string path = BackupDirectory + Path.GetFileNameWithoutExtension( _localName );
            if( _transfer )
            {
                // When _localName is empty this path is the folder itself, so the upload fails.
                FileInfo file = new FileInfo( Path.Combine( _localdir.FullName, _localName ) );
                string upRemote = FileSystemPath.EnsureCtrlPathFormat(InternalController.Environment.Temp + "/" + _localName);
                
                // The restore is refused if a folder of that name already exists on the
                // controller, since unpacking would collide with it.
                CheckRemotePath( path );

				Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Upload: {0} to {1}", file.FullName, upRemote ), _cat );
                fs.UploadFile( file.FullName, upRemote, true );
				
				// There is a short pause between the upload and the decompress call.
				System.Threading.Thread.Sleep( 100 );

				Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Inflate: {0}", path ), _cat );
				// The archive unpacks into the backup directory, which is expected to produce the
				// folder named in path.
				_adapter.Decompress(upRemote, BackupDirectory);
            }

			Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "Restore: Ignore:{0} Include:{1}", _ignore.ToString(), _includes.ToString() ), _cat );
			// When transfer is off, path must already exist on the controller under that name.
			// _removeBackup is passed through to the controller restore.
			Controller.Restore( path, _includes, _ignore, _removeBackup );
			return string.Empty;
		}

		/// <summary>
		/// Generates a timestamp name used for a new remote backup directory.
		/// </summary>
		/// <returns>Generated name</returns>
		private string GenerateName() {
			DateTime now = DateTime.Now;
			// Local time is used. For example, 5 Mar 2024 14:07:09 gives "240305-140709".
			return string.Format("{0}-{1}", now.ToString( "yyMMdd" ), now.ToString( "HHmmss" ) );
		}

		/// <summary>
		/// Gets the full path to download backup archive to.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		private string GetLocalPath( string name ) {
			// The generated name is kept in _localName, so later backups reuse the same local file
			// name unless LocalName is reset.
			if( _localName == null || _localName.Length == 0 ) _localName = name + Extension;
			return Path.Combine( _localdir.FullName, _localName );
		}

		/// <summary>
		/// Gets the system id for the controller backup at the specified path.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns></returns>
		private Guid GetSystemId( string path ) {
            string str = FileSystemPath.Combine(path, "/BACKINFO/system.guid");

            // system.guid is downloaded to a local temp file. finally deletes it even when parsing
            // fails.
            FileInfo temp = InternalController.FileSystem.DownloadToTemp( str );

			Trace.WriteLineIf( _trace.TraceVerbose, string.Format( "System id download: {0}", temp.FullName ), _cat );
			try {
				return GetSystemIdFromLocalFile( temp );
			}
			finally {
				temp.Delete();
			}
		}

		/// <summary>Reads the system id from a local system.guid file</summary>
		/// <param name="file">The file.</param>
		/// <returns></returns>
		internal static Guid GetSystemIdFromLocalFile( FileInfo file ) {
			using( StreamReader reader = new StreamReader( file.OpenRead() ) ) {
				string text = reader.ReadToEnd();
				// The whole file text must parse as a Guid. Surrounding whitespace or extra lines
				// throw FormatException.
				return new Guid( text );
			}
		}

		/// <summary>Synchronous call to get backup names</summary>
		/// <returns></returns>
		private List<ControllerFileEntry> ListBackupDirectory() {
            // The asynchronous listing is made synchronous by blocking on its wait handle.
            IAsyncResult result = _fileSystem.BeginListDirectory( BackupDirectory, null, null );
			result.AsyncWaitHandle.WaitOne();
			return _fileSystem.EndListDirectory( result );
		}

		/// <summary>Backup complete notification</summary>
		private void OnBackup( object sender, BackupEventArgs e ) {
			// The result is stored before the event is set, so WaitComplete reads the outcome of
			// this backup.
			_finished = e.Succeeded;
			_complete.Set();
		}

		/// <summary>Subscribe to backup event</summary>
		private void SubscribeBackup() {
            Controller.BackupCompleted += new EventHandler<BackupEventArgs>( OnBackup );
		}

		/// <summary>Unsubscribe from backup event</summary>
		private void UnsubscribeBackup() {
            // A new delegate for the same method and target compares equal, so this removes the
            // earlier subscription.
            Controller.BackupCompleted -= new EventHandler<BackupEventArgs>( OnBackup );
		}

		/// <summary>Verify the full mask.</summary>
		private RestoreIncludes Verify( RestoreIncludes include ) {
			// Zero and negative masks always fail.
			if( include > 0 ) {
				// fill out missing flags in dependent flags
				const RestoreIncludes both = RestoreIncludes.Configuration | RestoreIncludes.Modules;
				if( ( include & both ) == both ) return RestoreIncludes.All;
			}
            throw new ArgumentOutOfRangeException( "include", include.ToString(), 
                Properties.Resources.RestoreIncludeNotValid );
		}

		/// <summary>Verify the full mask.</summary>
		private RestoreIgnores Verify( RestoreIgnores ignore ) {
			// check for masks
            const RestoreIgnores both = RestoreIgnores.SystemId | RestoreIgnores.TemplateId;
			// The two flags together are widened to All.
			if( (ignore & both) == both) return RestoreIgnores.All;
			
			// check for values
            if( ignore >= RestoreIgnores.None && ignore <= RestoreIgnores.TemplateId || ignore == RestoreIgnores.All ) 
                return ignore;
            // Otherwise only values from None through TemplateId, or All, are accepted.
            throw new ArgumentOutOfRangeException( "ignore", ignore.ToString(),
                Properties.Resources.RestoreIgnoreNotValue );
		}

		/// <summary>Blocks until the async operation completes.</summary>
		private void WaitComplete() {
			// can use any timeout here since the inner code controls it internally
			_complete.WaitOne();
            // The wait has no timeout, so a missing completion event blocks forever. The flag is
            // reset after a success so that the next wait starts from false.
            if(_finished == false) throw new BackupException("Backup failed, see event log for details.");
			_finished = false;
		}
	}
}
