/*
 * Persists a tree of project objects as a zip archive and reads it back. The archive holds a
 * PIM.xml description, a MetaData.xml, an optional preview image and one entry per streamed
 * object; an older compound-storage format can also be read. Loading parses the XML and first
 * loads the documents it references, so that cross-document object references can be resolved. It
 * then creates every object by id, fills fields by reflection, and loads streamed data, on several
 * worker tasks for large zip files. Saving walks the tree from the root, gives ids to new objects
 * and writes the XML, either rebuilding the whole archive (SaveAs) or updating changed entries in
 * place (Save, AutoSave).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.Robotics.RobotStudio;
using RobotStudio.API.Core;
using System.Text;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using System.Configuration;
using RobotStudio.API.Persistence;

namespace RobotStudio.API.Persistence
{
    public class PimDocument
    {
        /// <summary>
        /// Root of the object tree, set by the public constructor, or on load to the object whose
        /// id matches the RootObject element's ID.
        /// </summary>
        private Project _rootObject;
        /// <summary>
        /// Archive that is open only while a zip document is loading; stream reads and GetZipEntry
        /// go through it and find nothing once it is reset to null.
        /// </summary>
        private ZipArchive _zipArchive;
        /// <summary>
        /// Maps persisted id to object. It is filled during load and during SaveXml and set back to
        /// null at the end of each, so lookups by id only work inside those phases.
        /// </summary>
        private Dictionary<int, ProjectObject> _mapIdToObject;
        /// <summary>
        /// Referenced documents keyed by the DocID used in this file, each with its id table; it
        /// exists only while loading, to resolve external references.
        /// </summary>
        private Dictionary<int, RefDocInfo> _mapRefDocs;
		/// <summary>
		/// Written as the marker for "none": a null stream, a null object reference, and a DocID
		/// meaning the object lives in this document.
		/// </summary>
		private const string _nullStreamId = "-1";
        /// <summary>
        /// When true, the next Save falls back to a full SaveAs. It is set after loading an older
        /// format version, after saving a copy, and after an AutoSave writes any stream. In each
        /// case the stream ids in _streamObjToId no longer match the entries in the main file.
        /// </summary>
        private bool _forceFullSave;
        
        // Loading
        private RobotStudio.API.Core.PimConvert _convert;
        /// <summary>
        /// Progress aggregator shared by the worker tasks that load streams; it exists only inside
        /// LoadStreamsAsync.
        /// </summary>
        private PimProgress _parallelProgress;
        private ProgressNotification _externalProgress;
        /// <summary>
        /// The caller's progress range runs from _progressStart to _progressEnd. It is split among
        /// the XML, each referenced document and each stream in proportion to their byte sizes, and
        /// _curProgress advances through it.
        /// </summary>
        private double _progressStart;
        private double _progressEnd;
        private double _curProgress;
        /// <summary>
        /// Byte count that progress shares are divided by: the file length plus the sizes of
        /// referenced documents found while loading. It must be set before CalcProgressDelta is
        /// called.
        /// </summary>
        private long _totalSize;
        /// <summary>
        /// Next id to hand to an object that has none. It is restored from the NextUnusedID
        /// attribute on load, and the HighestID of a new history entry is this minus one.
        /// </summary>
        private int _nextId;
        private string _docType;
        /// <summary>
        /// Format version of the document, loaded from the Version attribute and raised to
        /// _currentVersion once an older file has loaded.
        /// </summary>
        private int _documentVersion;

        private string _fileName;
        /// <summary>
        /// Open handle that keeps the document file locked while it is editable; null means
        /// read-only, which is what ReadOnly reports.
        /// </summary>
        private FileStream _fileHandle;
        /// <summary>
        /// Older compound storage, open only during LoadStorageAsync.
        /// </summary>
        private PimStorage _comStorage;
        /// <summary>
        /// Ionic archive being written by Save, SaveAs or AutoSave. WriteStreamedObject and
        /// SaveMetaData add entries to it, so it must be set before SaveXml runs.
        /// </summary>
        private Ionic.Zip.ZipFile _zipFile;
        /// <summary>
        /// Referenced documents met while writing object references, mapped to the DocID used in
        /// the file. GetRefDocId fills it, and it is written out as the ReferencedDocuments
        /// section.
        /// </summary>
        private Dictionary<PimDocument, int> _mapRefDocdIds;
        /// <summary>
        /// Streamed objects written during an incremental Save or AutoSave. After Save, any tracked
        /// stream not in this set is no longer referenced and its entry is removed.
        /// </summary>
        private HashSet<IStreamedObject> _touchedStreams;
        /// <summary>
        /// Passed to each streamed object's Save. It is false only while saving a copy, so a copy
        /// leaves the objects marked dirty for the next real save.
        /// </summary>
        private bool _clearStreamDirtyFlags;
        /// <summary>
        /// Set after an AutoSave attempt, so that Close, Save and SaveAs know there may be an
        /// autosave file to delete.
        /// </summary>
        private bool _hasAutoSaveData;
        /// <summary>
        /// Which save is running; WriteStreamedObject decides from it which streams to rewrite.
        /// </summary>
        private PimSaveMode _saveMode;
        /// <summary>
        /// Stream id of each streamed object as stored in the archive, filled on load and on write.
        /// Save uses it to keep unchanged stream entries and to find the ones to delete.
        /// </summary>
        private Dictionary<IStreamedObject, string> _streamObjToId = new Dictionary<IStreamedObject, string>();
        /// <summary>
        /// Save history read from the file. SaveXml appends one entry per save, and the GUID of the
        /// last entry identifies this version when another document references it.
        /// </summary>
        private List<HistoryEntry> _historyEntries = new List<HistoryEntry>();
        /// <summary>
        /// Guards _streamsToLoad between the task reading object fields and the stream worker
        /// tasks.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Set to false when loading finds the older storage format; Save then rewrites the whole
        /// file as a zip through SaveAs.
        /// </summary>
        private bool _isZipFile = true;

        static PimDocument()
        {
            // Default deflate level for saves; it is cast to Ionic's compression level enum
            // whenever an archive is written.
            CompressionLevel = 5;
        }

        /// <summary>
        /// Creates a document for a new root that has no id yet: the root gets id 1 and the next
        /// object gets id 2. A root whose PimId is already set is rejected. The new document
        /// registers itself with PimDocumentManager.
        /// </summary>
        public PimDocument(Project rootObject, string docType)
        {
            if (rootObject.PimId != -1)
            {
                throw new ArgumentException("rootObject already has a PimId");
            }
            _docType = docType;
            rootObject.PimId = 1;
            _nextId = 2;
            _rootObject = rootObject;
            _documentVersion = _currentVersion;
            PimDocumentManager.AddDocument(this);
        }

        /// <summary>
        /// Used by LoadAsync, which fills the fields through loading.
        /// </summary>
        private PimDocument()
        {
        }

        /// <summary>
        /// When true, Close leaves the autosave file on disk.
        /// </summary>
        public static bool KeepAutoSaveOnClose
        {
            get;
            set;
        }

        public static int CompressionLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Version written into new saves. Files with a higher Version are refused on load, and
        /// lower ones are upgraded by a forced full save.
        /// </summary>
        private const int _currentVersion = 5;

        // Multithreaded loading
        private int _numStreamLoadThreads;

        /// <summary>
        /// 16 * 1024 * 1024 is 16,777,216 bytes; zip files at or below this size load their streams
        /// on one worker.
        /// </summary>
        private const long _minMultiThreadLoadSize = 16 * 1024 * 1024;
        /// <summary>
        /// Queue of stream entries waiting to load. The field-reading task appends under _lock and
        /// workers take from the end; LoadStreamsAsync replaces it with one priority group at a
        /// time.
        /// </summary>
        private List<PimStreamLoadInfo> _streamsToLoad;
        /// <summary>
        /// Streamed objects created during this load, keyed by stream id; a second reference with
        /// the same id gets the same object.
        /// </summary>
        private Dictionary<string, IStreamedObject> _idToStreamObjForLoad = new Dictionary<string, IStreamedObject>();

        /// <summary>
        /// Set before the workers start, so an empty queue ends a worker instead of making it wait.
        /// </summary>
        private bool _streamAddCompleted;
        /// <summary>
        /// Checked between load phases by CheckCancellation and before each stream by the workers.
        /// </summary>
        private CancellationToken _cancellationToken;

        public Project RootObject
        {
            get { return _rootObject; }
        }

        /// <summary>
        /// True while SaveAs writes a copy; SaveXml then drops the history entry it just added, so
        /// the in-memory history is unchanged.
        /// </summary>
        public bool IsSavingCopy { get; private set; }

        public string DocumentType
        {
            get { return _docType; }
        }

        public long TotalSize
        {
            get { return _totalSize; }
        }

        public int CompatibilityVersion
        {
            get { return _documentVersion; }
        }
        
        /// <summary>
        /// Returns a fresh id-to-object map of the persistent objects under the root. With
        /// createIds true, objects still at -1 get the next id; with false they are left out.
        /// Example: a root with two new children and _nextId 7 gives the children 7 and 8 in
        /// InternalChildren order and leaves _nextId at 9.
        /// </summary>
        public Dictionary<int, ProjectObject> GetIdToObjectTable(bool createIds)
        {
            var map = new Dictionary<int, ProjectObject>();
            GetIdToObjectMapRec(_rootObject, map, createIds);
            return map;
        }

        /// <summary>
        /// Depth-first walk. An object whose type is marked NonPersistent is not added, but its
        /// children are still walked unless the attribute is Recursive. Two objects with the same
        /// id make Dictionary.Add throw.
        /// </summary>
        private void GetIdToObjectMapRec(ProjectObject obj, Dictionary<int, ProjectObject> map, bool createIds)
        {
            var nonPersistentAttr = obj.GetType().GetTypeInfo().GetCustomAttribute<NonPersistentAttribute>(false);
            if (nonPersistentAttr == null)
            {
                if (obj.PimId == -1 && createIds)
                {
                    obj.PimId = _nextId;
                    _nextId++;
                }
                if (obj.PimId != -1)
                {
                    map.Add(obj.PimId, obj);
                }
            }
            if (nonPersistentAttr == null || !nonPersistentAttr.Recursive)
            {
                if (obj.InternalChildren != null)
                {
                    foreach (ProjectObject child in obj.InternalChildren)
                    {
                        GetIdToObjectMapRec(child, map, createIds);
                    }
                }
            }
        }

        /// <summary>
        /// Share of the progress range for size bytes. Example: 10 MB of a 100 MB total in a 0.2 to
        /// 0.6 range gives 0.1 * 0.4 = 0.04.
        /// </summary>
        private double CalcProgressDelta(long size)
        {
            return ((double)size / (double)_totalSize) * (_progressEnd - _progressStart);
        }

        /// <summary>
        /// Opens the archive over the caller's stream with leaveOpen true, so the document's file
        /// handle stays usable after the archive is disposed. PIM.xml drives the load, DocumentInfo
        /// is then filled from the archive, and _zipArchive is reset afterwards.
        /// </summary>
        private async Task LoadZipAsync(Stream fileStream, long fileSize, string docType, bool readOnly, Guid? requiredGuid)
        {
            CheckCancellation();

            _totalSize = fileSize;

            using (_zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read, true))
            {
                ZipArchiveEntry xmlEntry = _zipArchive.GetEntry("PIM.xml");
                using (var xmlStream = xmlEntry.Open())
                {
                    // LoadXmlAsync reads stream entries through _zipArchive, so it has to finish
                    // inside this using block.
                    Dictionary<int, ProjectObject> loadedIdToObjMap = await LoadXmlAsync(xmlStream, docType, xmlEntry.CompressedLength, fileSize, requiredGuid);
                }

                CheckCancellation();

                if (_rootObject != null)
                {
                    _rootObject.DocumentInfo.Populate(_zipArchive);
                }
            }

            _zipArchive = null;
        }

        /// <summary>
        /// Loads the XML description in phases: parse, check type and version, read history, load
        /// referenced documents, create objects, fill fields, load streams, then run the AfterLoad
        /// hooks. Referenced documents come before objects because external references are resolved
        /// from their id tables while fields are read. Returns the id map of this document's
        /// objects and clears the shared maps.
        /// </summary>
        private async Task<Dictionary<int, ProjectObject>> LoadXmlAsync(Stream xmlStream, string expectedDocType, long pimStreamSize, long fileSize, Guid? requiredGuid)
        {
            _mapIdToObject = new Dictionary<int, ProjectObject>();
            _mapRefDocs = new Dictionary<int, RefDocInfo>();

            double pimStreamProgressDelta = CalcProgressDelta(pimStreamSize);

            // Entries from a previous load are discarded, so GetFailedObjectRefDocPath reports
            // only this load's unresolved references.
            _failedObjectRefs.Clear();

            XDocument xmlDoc = null;
            // Parsing runs on the thread pool. Half of the XML's progress share is reported after
            // parsing and the other half after object data is read.
            await Task.Run(() =>
            {
                xmlDoc = XDocument.Load(xmlStream);
            });

            _curProgress += pimStreamProgressDelta / 2;
            if (_externalProgress != null)
            {
                _externalProgress(_curProgress);
            }

            CheckCancellation();

            var pimDocElem = xmlDoc.Root;
            XNamespace ns = "urn:dravevio-robotics-pim";

            _docType = pimDocElem.Attribute("DocumentType").Value;

            // The caller states which kind of document it expects; a file of another kind fails
            // with an IOException before any object is created.
            if (_docType != expectedDocType)
            {
                throw new IOException("Invalid document type");
            }

            Version saveVersion = null;
            XAttribute saveVersionAttr = pimDocElem.Attribute("SaveVersion");
            if (saveVersionAttr != null)
            {
                Version.TryParse(saveVersionAttr.Value, out saveVersion);
            }

            // A missing or unparsable SaveVersion counts as 1.0 for the comparison below.
            if (saveVersion == null)
            {
                saveVersion = new Version(1, 0);
            }

            _documentVersion = 1;
            Int32.TryParse(pimDocElem.Attribute("Version").Value, out _documentVersion);

            // A different format version, or a different version of the saving API, raises
            // ProjectFileDifferentVersion. Example: a Version 4 file raises the event and loads
            // unless a handler cancels. A Version 6 file raises the event and then fails whatever
            // the handler answers.
            if (_documentVersion != _currentVersion || saveVersion != RobotStudioAPI.Version)
            {
                var e = new ProjectVersionEventArgs(_fileName, _docType, saveVersion, _documentVersion == _currentVersion);
                Project.RaiseProjectFileDifferentVersion(e);

                if (_documentVersion > _currentVersion)
                {
                    // Doesn't matter what the response is, we don't support this version.
                    throw new OperationCanceledException("The document is of a later version than supported by this application.");
                }

                if (e.Cancel)
                {
                    throw new OperationCanceledException("Load was canceled by user");
                }
            }

            // Each history entry must carry User, Time, GUID and HighestID; Time uses the sortable
            // "s" format that SaveXml writes.
            XElement pimDocHistory = pimDocElem.Element(ns + "DocumentHistory");
            foreach (XElement xmlDocHist in pimDocHistory.Elements())
            {
                HistoryEntry entry = new HistoryEntry();
                entry.UserName = xmlDocHist.Attribute("User").Value;
                entry.Time = DateTime.ParseExact(xmlDocHist.Attribute("Time").Value, "s", System.Globalization.CultureInfo.InvariantCulture);
                entry.Guid = new Guid(xmlDocHist.Attribute("GUID").Value);
                entry.HighestId = Int32.Parse(xmlDocHist.Attribute("HighestID").Value);
                _historyEntries.Add(entry);
            }

            // When another document requires a specific version of this one, the requested GUID
            // may be any entry of the history, not only the last. Otherwise InvalidGuidException
            // is thrown, which the loading document treats as a mismatch.
            if (requiredGuid.HasValue && !_historyEntries.Any((entry) => entry.Guid == requiredGuid.Value))
            {
                throw new InvalidGuidException();
            }

            List<RefDocInfo> refDocs = new List<RefDocInfo>();

            // This first pass over the DocRef elements only locates the files and adds their sizes
            // to _totalSize, so the progress shares computed later include them.
            XElement refDocsElem = pimDocElem.Element(ns + "ReferencedDocuments");
            foreach (XElement refDocElem in refDocsElem.Elements())
            {
                int id = int.Parse(refDocElem.Attribute("ID").Value);
                string docType = refDocElem.Attribute("DocumentType").Value;
                string location = refDocElem.Attribute("Location").Value;
                string relativeLocation = refDocElem.Attribute("RelativeLocation").Value;
                string guid = refDocElem.Attribute("GUID").Value;

                // Referenced station projects will no longer be stored in the file, so don't try to load them.
                if (docType == "Station")
                    continue;

                var result = await PimDocumentManager.FindReferencedDocumentAsync(this, location, relativeLocation, docType);
                // A referenced file that cannot be found is skipped silently, unless
                // Project.ReferencedProjectFileNotFoundRegistered is true, in which case loading
                // fails.
                if (result != null)
                {
                    _totalSize += result.FileSize;
                    var info = new RefDocInfo()
                    {
                        Id = id,
                        Uri = result.ActualUri,
                        Size = result.FileSize,
                        DocType = docType,
                        PimDocument = result.AlreadyLoadedDoc,
                        Guid = string.IsNullOrEmpty(guid) ? Guid.Empty : new Guid(guid)
                    };
                    refDocs.Add(info);
                }
                else if (Project.ReferencedProjectFileNotFoundRegistered)
                {
                    throw new FileNotFoundException("Referenced document not found", location);
                }
            }

            CheckCancellation();
            
            // The second pass loads each referenced document that is not already open, passing its
            // recorded GUID so a changed file is detected. For an already open document, the GUID
            // is checked against its history instead. On a mismatch, ReferencedProjectFileNotSame
            // is raised, and loading fails only if a handler cancels. An open document that does
            // not match is dropped, so references into it will not resolve.
            foreach (var info in refDocs)
            {
                bool match = true;
                if (info.PimDocument == null)
                {
                    // Do not use Task.Run() wrapper here, imagine an exception is thrown in LoadAsync().
                    // Then it would throw an aggregated exception that would get caught in MainModule:StartCommandLineMode() which
                    // does NOT close the rs session (intentional since we were loading the referenced project through an automation
                    // pipe session and the session was shared for both projects).
                    // This means we would get a new exception in MainModule:UnhandledException(), which sets showWarningMessage to True,
                    // which then would show a messagebox preventing startup of session and putting everything on hold.
                    double progressDelta = CalcProgressDelta(info.Size);
                    try
                    {
                        // The nested load gets the next slice of this document's progress range.
                        // Component libraries are opened read-only and other types writable.
                        info.PimDocument = await LoadAsync(info.Uri, info.DocType, info.DocType == "ComponentLibrary", true, info.Guid, _cancellationToken, _externalProgress, _curProgress, _curProgress + progressDelta);
                        CheckCancellation();
                    }
                    catch (InvalidGuidException)
                    {
                        match = false;
                    }
                    _curProgress += progressDelta;
                }
                else if (!info.PimDocument._historyEntries.Any((entry) => entry.Guid == info.Guid))
                {
                    match = false;
                    info.PimDocument = null;
                }
                
                if (!match)
                {
                    // The project type passed is the referencing document's own, mapped from its
                    // type name; any name other than Station or ComponentLibrary maps to
                    // Procedures.
                    var projType = _docType == "Station" ? ProjectType.Station : (_docType == "ComponentLibrary" ? ProjectType.Library : ProjectType.Procedures);

                    // handle event, if True then abort
                    bool cancel = Project.RaiseReferencedProjectFileNotSame(projType, info.Uri);

                    if (cancel)
                        throw new OperationCanceledException();
                }

                // Keeps _nextRefDocId above every DocID kept. Example: DocIDs 1 and 4 leave it at
                // 5.
                if (info.Id >= _nextRefDocId)
                {
                    _nextRefDocId = info.Id + 1;
                }

                // Get table after PimDocument.LoadAsync so that children are there.
                info.IdToObjectTable = (info.PimDocument != null ? info.PimDocument.GetIdToObjectTable(false) : new Dictionary<int, ProjectObject>());

                // A document that failed to load or match still gets an entry with an empty table,
                // so references into it take the failed-reference path.
                _mapRefDocs.Add(info.Id, info);
            }

            XElement rootObjElem = pimDocElem.Element(ns + "RootObject");
            int rootObjectId = Int32.Parse(rootObjElem.Attribute("ID").Value);

            XElement objectsElem = pimDocElem.Element(ns + "Objects");
            // Ids given to new objects continue from the saved NextUnusedID.
            _nextId = Int32.Parse(objectsElem.Attribute("NextUnusedID").Value);

            // Create objects
            Dictionary<XElement, ProjectObject> elemObjectMap = new Dictionary<XElement, ProjectObject>();
            // Objects are created from element names on the thread pool before any field is read,
            // so references to objects later in the file resolve. An element the type manager
            // cannot create yields null, but is still entered so its fields are skipped below. Two
            // elements with the same ID make Add throw.
            await Task.Run(() =>
            {
                foreach (var objElem in objectsElem.Elements())
                {
                    ProjectObject obj = PimTypeManager.CreateObject(this, objElem.Name.LocalName, objElem, ns);
                    if (obj != null)
                    {
                        int objId = Int32.Parse(objElem.Attribute("ID").Value);
                        obj.PimId = objId;
                        _mapIdToObject.Add(objId, obj);

                        if (objId == rootObjectId)
                        {
                            _rootObject = (Project)obj;
                        }
                    }
                    elemObjectMap.Add(objElem, obj);       // Add to map for every XML element, even if object create failed
                }
            });

            CheckCancellation();

            // Read objects' properties
            BeforeReadObjectData(fileSize);

            // Fields are read on one pool thread. Its per-thread setup hooks run here only when no
            // stream workers are planned, because otherwise each worker calls them itself.
            // Streamed fields met here are either queued for the workers or loaded inline.
            await Task.Run(() =>
            {
                if (_numStreamLoadThreads == 0 && PimTypeManager.OnThreadInit != null)
                {
                    PimTypeManager.OnThreadInit();
                }

                foreach (var elemObjKvp in elemObjectMap)
                {
                    if (elemObjKvp.Value != null)
                    {
                        ReadObjectData(ns, elemObjKvp.Key, elemObjKvp.Value);
                    }
                }

                if (_numStreamLoadThreads == 0 && PimTypeManager.OnThreadShutdown != null)
                {
                    PimTypeManager.OnThreadShutdown();
                }
            });

            _curProgress += pimStreamProgressDelta / 2;
            if (_externalProgress != null)
            {
                _externalProgress(_curProgress);
            }

            // Streams queued while fields were read are loaded now, before any AfterLoad hook sees
            // the objects.
            await LoadStreamsAsync();

            // AfterLoadInternal runs on every object before any AfterLoad. The root's AfterLoad
            // runs last, after all other objects.
            foreach (var obj in _mapIdToObject.Values)
            {
                obj.AfterLoadInternal(this);
            }

            CheckCancellation();

            foreach (var obj in _mapIdToObject.Values.Except(new Project[] { _rootObject }))
            {
                obj.AfterLoad(this);
            }

            if (_rootObject != null)
            {
                _rootObject.AfterLoad(this);
            }

            // The returned map outlives the cleared field; no reference can be resolved by id
            // after this point.
            var loadedMap = _mapIdToObject;
            _mapIdToObject = null;
            _mapRefDocs = null;

            if (_documentVersion != _currentVersion)
            {
                // Force full save since the PIM format is changing and all streams must be re-serialized.
                _forceFullSave = true;

                _documentVersion = _currentVersion;
            }

            return loadedMap;
        }

        /// <summary>
        /// Several workers are used only for a zip file larger than 16 MiB: one fewer than the
        /// processor count, capped at the entry count minus three, and never below one. Example: 8
        /// processors and 50 entries give min(7, 47) = 7; 8 processors and 2 entries give max(1,
        /// -1) = 1.
        /// </summary>
        private int ComputeNumStreamLoadThreads(long fileSize)
        {
            int numThreads = 1;

            if (_zipArchive != null && fileSize > _minMultiThreadLoadSize)
            {
                numThreads = Math.Max(1, Math.Min(Environment.ProcessorCount - 1, _zipArchive.Entries.Count - 3));
            }
            return numThreads;
        }

        /// <summary>
        /// Fills the fields of obj from the child elements of objElem, each child named after a
        /// persistent field. Collection fields are recognized by type-name prefix (List&lt;int&gt;
        /// has the name List`1). They must already hold an instance, because items are added to the
        /// existing list or map rather than assigned as a new one.
        /// </summary>
        private void ReadObjectData(XNamespace ns, XElement objElem, Object obj)
        {
            foreach (XElement propElem in objElem.Elements())
            {
                string propName = propElem.Name.LocalName;
                var tempPropInfo = PimTypeInfo.FromType(obj.GetType()).GetFieldInfo(propName);
                if (tempPropInfo != null)      // Else: Ignore unknown properties
                {
                    var tempField = tempPropInfo.Field;
                    var tempFieldType = tempField.FieldType;
                    // The field's conversion applies while this property is read, nested record
                    // fields included, and the previous one is restored afterwards. Once
                    // NoConversion is in effect, it is kept for everything nested under it.
                    var prevConvert = _convert;
                    if (_convert != RobotStudio.API.Core.PimConvert.NoConversion)
                    {
                        _convert = tempPropInfo.Convert;
                    }

                    if (tempFieldType.Name.StartsWith("CmList", StringComparison.Ordinal) || tempFieldType.Name.StartsWith("List", StringComparison.Ordinal))
                    {
                        object tempList = tempField.GetValue(obj);
                        var tempListInfo = tempList.GetType().GetTypeInfo();
                        // Wrapper collections that are not IList expose their storage through an
                        // InternalList property. The element type comes from the generic argument
                        // of the field's actual value.
                        IList list = (tempList as IList) ?? (IList)tempListInfo.DeclaredProperties.First((p) => p.Name == "InternalList").GetValue(tempList, null);
                        Type valType = tempListInfo.GenericTypeArguments[0];

                        foreach (XElement elemElem in propElem.Elements())
                        {
                            object val = ReadPropertyElement(ns, elemElem, valType);
                            // Null items, such as unresolved object references, are logged and
                            // left out, so a list can load shorter than it was saved.
                            if (val == null)
                            {
                                ApplicationLogger.LogError(String.Format("PimDocument.ReadObjectData(): CmList contains null elem - {0}.{1}", obj, propName));
                            }
                            else
                            {
                                list.Add(val);
                            }
                        }
                    }
                    else if (tempFieldType.Name.StartsWith("CmMap", StringComparison.Ordinal) || tempFieldType.Name.StartsWith("Dictionary", StringComparison.Ordinal))
                    {
                        object tempMap = tempField.GetValue(obj);
                        var tempMapInfo = tempMap.GetType().GetTypeInfo();
                        // Wrapper maps expose their storage through an InternalDictionary
                        // property; key and value types come from the value's generic arguments.
                        IDictionary map = (tempMap as IDictionary) ?? (IDictionary)tempMapInfo.DeclaredProperties.First((p) => p.Name == "InternalDictionary").GetValue(tempMap, null);
                        Type[] typeArgs = tempMapInfo.GenericTypeArguments;
                        Type keyType = typeArgs[0];
                        Type valType = typeArgs[1];

                        foreach (XElement elemElem in propElem.Elements())
                        {
                            // Entry element names are ignored and only their Key and Value
                            // children are read, so both Element and Attribute entries load. A
                            // null key drops the entry, and an entry of an unsupported type is
                            // skipped.
                            XElement keyElem = elemElem.Element(ns + "Key");
                            XElement valueElem = elemElem.Element(ns + "Value");
                            try
                            {
                                object key = ReadPropertyElement(ns, keyElem, keyType);
                                object value = ReadPropertyElement(ns, valueElem, valType);
                                if (key != null)
                                {
                                    map.Add(key, value);
                                }
                            }
                            catch (NotSupportedException)
                            {
                                // Ignore this element
                            }
                        }
                    }
                    else
                    {
                        // A failure reading one scalar field is logged once and leaves that field
                        // at its constructed value; the rest of the object still loads.
                        try
                        {
                            object propVal = ReadPropertyElement(ns, propElem, tempFieldType);
                            tempField.SetValue(obj, propVal);
                        }	
                        catch (Exception ex)
                        {
                            ApplicationLogger.LogExceptionOnce(string.Format("PIM: Failed to read property: {0}", propName), ex, false);
                        }
                    }

                    _convert = prevConvert;
                }
            }
        }

        /// <summary>
        /// Converts one XML element to a value of the requested type, recursing for arrays, records
        /// and object-typed values. Primitive, string and enum values come from the Value
        /// attribute, object references from ID and DocID, and streamed objects from StreamID. A
        /// type matching no case returns null.
        /// </summary>
        private object ReadPropertyElement(XNamespace ns, XElement elem, Type type)
        {
            if (type.GetTypeInfo().IsPrimitive)
            {
                string strValue = elem.Attribute("Value").Value;
                if (type == typeof(bool))
                {
                    // Only the exact text "true" gives true; any other text, including "True",
                    // gives false.
                    return strValue == "true" ? true : false;
                }
                else if (type == typeof(double) && strValue == "1.79769313486232E+308")
                {
                    // The text for double.MaxValue is mapped straight to double.MaxValue rather
                    // than parsed.
                    return double.MaxValue;
                }
                else
                {
                    // Numbers are parsed with the invariant culture, matching how
                    // WritePropertyElement formats them. In version 1 files, fields flagged
                    // ConvertLength are scaled by 0.001, so 1500 becomes 1.5.
                    object val = Convert.ChangeType(strValue, type, System.Globalization.CultureInfo.InvariantCulture);
                    if (_documentVersion == 1 && _convert == RobotStudio.API.Core.PimConvert.ConvertLength)
                    {
                        if (type == typeof(double))
                        {
                            val = (double)val * 0.001;
                        }
                        else if (type == typeof(float))
                        {
                            val = (float)val * 0.001f;
                        }
                    }
                    return val;
                }
            }
            else if (type == typeof(string))
            {
                return elem.Attribute("Value").Value;
            }

            var tempTypeInfo = PimTypeInfo.FromType(type);

            if (tempTypeInfo != null && tempTypeInfo.Class == PimTypeInfo.TypeClass.ProjectObject)
            {
                // Example: DocID "-1", or no DocID, with ID "42" gives local object 42, or null if
                // no such object was created. DocID "2" with ID "42" looks up object 42 in the
                // table of referenced document 2. ID -1 means a null reference.
                string idAttr = elem.Attribute("ID").Value;
                int id = Int32.Parse(idAttr);
                string docIdAttr = (string)elem.Attribute("DocID");
                int docId = -1;
                if (Int32.TryParse(docIdAttr, out docId) && docId != -1)
                {
                    ProjectObject localReferencedObj = GetExternalObject(docId, id);
                    if (localReferencedObj != null)
                    {
                        return localReferencedObj;
                    }
                    else
                    {
                        // When an external reference cannot be resolved, the owning object's ID,
                        // the property name and the referenced file path are recorded for
                        // GetFailedObjectRefDocPath. This happens only when the parent element
                        // carries an ID, that is, for direct properties of an object element, and
                        // only for a DocID kept in _mapRefDocs.
                        var localReferencingObj = elem.Parent.Attribute("ID");
                        if (localReferencingObj != null && _mapRefDocs.ContainsKey(docId))
                        {
                            _failedObjectRefs.Add(new FailedObjectRef
                            {
                                Object = _mapIdToObject[Int32.Parse(localReferencingObj.Value)],
                                Property = elem.Name.LocalName,
                                DocPath = _mapRefDocs[docId].Uri
                            });
                        }

                        return null;
                    }
                }
                else if (id == -1)
                {
                    return null;
                }
                else
                {
                    return _mapIdToObject.ContainsKey(id) ? (id == -1 ? null : _mapIdToObject[id]) : null;
                }
            }
            else if (type.IsArray)
            {
                // Typed arrays are sized by the number of child elements; arrays of object are
                // refused with NotSupportedException.
                var children = elem.Elements().ToList();
                int count = children.Count;
                Type valType = type.GetElementType();
                if (valType == typeof(object))
                {
                    throw new NotSupportedException();
                }
                Array arr = Array.CreateInstance(valType, count);
                for (int i = 0; i < count; i++)
                {
                    XElement valElem = children[i];
                    var obj = ReadPropertyElement(ns, valElem, valType);
                    arr.SetValue(obj, i);
                }
                return arr;
            }
            else if (tempTypeInfo != null && tempTypeInfo.Class == PimTypeInfo.TypeClass.Record)
            {
                // Records are created through their non-public constructor that takes this
                // document, while value types use the default one. When a proxy PimType is
                // registered, the proxy is filled and then turned into the real type through its
                // single implicit conversion operator returning that type.
                object obj = CreateObject(tempTypeInfo.PimType ?? type, true);
                ReadObjectData(ns, elem, obj);
                if (tempTypeInfo.PimType != null)
                {
                    var impOp = tempTypeInfo.PimType.GetTypeInfo().DeclaredMethods.Where(
                        (m) => (m.Name == "op_Implicit" && m.ReturnType == tempTypeInfo.Type)).Single();
                    var retVal = impOp.Invoke(null, new[] { obj });
                    return retVal;
                }
                else
                {
                    return obj;
                }
            }
            else if (type == typeof(object))
            {
                // An object-typed value is wrapped in one child element whose name gives the
                // runtime type, as WritePropertyElement writes it. Example: <Prop><Double
                // Value="2.5"/></Prop> gives the double 2.5.
                XElement childElem = elem.Elements().FirstOrDefault();
                string childName = childElem.Name.LocalName;
                switch (childName)
                {
                    case "String":
                        return ReadPropertyElement(ns, childElem, typeof(string));
                    case "Short":
                        return ReadPropertyElement(ns, childElem, typeof(short));
                    case "Integer":
                        return ReadPropertyElement(ns, childElem, typeof(int));
                    case "Float":
                        return ReadPropertyElement(ns, childElem, typeof(float));
                    case "Double":
                        return ReadPropertyElement(ns, childElem, typeof(double));
                    case "Bool":
                        return ReadPropertyElement(ns, childElem, typeof(bool));
                    case "ObjectRef":
                        return ReadPropertyElement(ns, childElem, typeof(ProjectObject));
                    case "Element":
                        {
                            // Element children carry the persistent name of a record type in a
                            // type attribute; a name that is not registered raises
                            // NotSupportedException.
                            string typeName = childElem.Attribute("type").Value;
                            if (!string.IsNullOrEmpty(typeName))
                            {
                                var elemTypeInfo = PimTypeInfo.FromPersistentName(typeName);
                                if (elemTypeInfo != null)
                                {
                                    return ReadPropertyElement(ns, childElem, elemTypeInfo.Type);
                                }
                            }
                            throw new NotSupportedException(String.Format("PIM: Elememt type '{0}' is not supported.", typeName));
                        }
                    case "Array":
                        {
                            // elemType holds either a registered persistent name or one of the
                            // primitive names known to GetChildElemTypeFromTypeName.
                            string elemTypeName = childElem.Attribute("elemType").Value;
                            PimTypeInfo elemTypeInfo = PimTypeInfo.FromPersistentName(elemTypeName);
                            Type valType;
                            if (elemTypeInfo != null)
                            {
                                valType = elemTypeInfo.Type;
                            }
                            else
                            {
                                valType = GetChildElemTypeFromTypeName(elemTypeName);
                            }
                            var children = childElem.Elements().ToList();
                            int count = children.Count;
                            if (valType == typeof(object))
                            {
                                throw new NotSupportedException();
                            }
                            Array arr = Array.CreateInstance(valType, count);
                            for (int i = 0; i < count; i++)
                            {
                                XElement valElem = children[i];
                                var obj = ReadPropertyElement(ns, valElem, valType);
                                arr.SetValue(obj, i);
                            }
                            return arr;
                        }
                    default:
                        throw new NotSupportedException(String.Format("PIM: Property '{0}' type not supported.", childElem.Name));
                }
            }
            else if (tempTypeInfo?.Class == PimTypeInfo.TypeClass.StreamedObject)
            {
                // Id -1 and stream types that are not enabled give null. A second element with an
                // id already loaded gets the first object back and is logged.
                string strStreamId = elem.Attribute("StreamID").Value;
                if (strStreamId == _nullStreamId)
                {
                    return null;
                }
                else if (!tempTypeInfo.StreamEnabled)
                {
                    return null;
                }
                else if (_idToStreamObjForLoad.ContainsKey(strStreamId))
                {
                    ApplicationLogger.LogError("PimDocument.ReadPropertyElement(): Duplicate PIM id. Streamid = " + strStreamId);
                    return _idToStreamObjForLoad[strStreamId];
                }
                else
                {
                    // Streamed objects are created with a parameterless constructor. Their entry
                    // is named Streams/ plus the id plus the type's suffix. An empty entry leaves
                    // the object unloaded but still registered, and a missing entry is logged.
                    var streamedObj = CreateObject(type, false) as IStreamedObject;
                    if (streamedObj != null)
                    {
                        if (_zipArchive != null)
                        {
                            string zipEntryName = GetStreamName(streamedObj, strStreamId);
                            ZipArchiveEntry streamZipEntry = _zipArchive.GetEntry(zipEntryName);
                            if (streamZipEntry != null)
                            {
                                long fullLength = streamZipEntry.Length;
                                if (fullLength > 0)
                                {
                                    double streamProgressDelta = CalcProgressDelta(streamZipEntry.CompressedLength);
                                    // When stream workers are planned, the entry is only queued
                                    // with its priority and compressed size. Otherwise it loads
                                    // here, and progress advances by its share.
                                    if (_numStreamLoadThreads > 0)
                                    {
                                        lock (_lock)
                                        {
                                            _streamsToLoad.Add(new PimStreamLoadInfo(streamZipEntry.FullName, streamedObj, tempTypeInfo.StreamPriority, streamZipEntry.CompressedLength));
                                        }
                                    }
                                    else
                                    {
                                        using (Stream stream = streamZipEntry.Open())
                                        {
                                            streamedObj.Load(this, stream, fullLength, _externalProgress, _curProgress, _curProgress + streamProgressDelta);
                                        }
                                        _curProgress += streamProgressDelta;
                                        
                                        if (_externalProgress != null)
                                        {
                                            _externalProgress(_curProgress);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ApplicationLogger.LogError("PIM: Could not load stream " + zipEntryName);
                            }
                        }
                        else
                        {
                            LoadStorageStream(streamedObj, strStreamId, elem);
                        }

                        // Both maps record the id, so a later Save knows which entry each object
                        // came from and can leave unchanged streams in place.
                        _idToStreamObjForLoad.Add(strStreamId, streamedObj);
                        _streamObjToId.Add(streamedObj, strStreamId);
                    }
                    return streamedObj;
                }
            }
            else if (type.GetTypeInfo().IsEnum)
            {
                string strEnumValue = elem.Attribute("Value").Value;
                int enumId = Int32.Parse(strEnumValue);
                return enumId;
            }
            return null;
		}
		
		/// <summary>
		/// Looks up object id in the table of referenced document docId; returns null when either
		/// one is unknown.
		/// </summary>
		internal ProjectObject GetExternalObject(int docId, int id)
        {
            RefDocInfo docInfo;
            if (_mapRefDocs.TryGetValue(docId, out docInfo))
            {
                if (docInfo.IdToObjectTable.ContainsKey(id))
                {
                    return docInfo.IdToObjectTable[id];
                }
            }
            return null;
        }

        /// <summary>
        /// Example: id "abc" with suffix ".s" gives "Streams/abc.s". The same name is used for
        /// reading and for writing.
        /// </summary>
        private string GetStreamName(IStreamedObject obj, string id)
        {
            var objTypeInfo = PimTypeInfo.FromType(obj.GetType());
            string zipEntryName = "Streams/" + id + objTypeInfo.StreamSuffix;
            return zipEntryName;
        }

        /// <summary>
        /// Maps the elemType names of untyped arrays back to types, the inverse of
        /// GetChildElemNameFromObjectType(Type).
        /// </summary>
        private Type GetChildElemTypeFromTypeName(string name)
        {
            switch (name)
            {
                case "ObjectRef":
                    return typeof(ProjectObject);
                case "Double":
                    return typeof(double);
                case "Float":
                    return typeof(float);
                case "String":
                    return typeof(string);
                case "Integer":
                    return typeof(int);
                case "Short":
                    return typeof(short);
                case "Bool":
                    return typeof(bool);
                case "Stream":
                    return typeof(IStreamedObject);
                default:
                    throw new NotSupportedException(String.Format("Objects of type: {0} cannot be serialized in the PimDocument.", name));
            }
        }

        /// <summary>
        /// Names the element type of an Array whose element type has no PimTypeInfo. Only exact
        /// matches of these types are accepted; anything else throws.
        /// </summary>
        private string GetChildElemNameFromObjectType(Type type)
        {
            if (type == typeof(ProjectObject))
            {
                return "ObjectRef";
            }
            else if (type == typeof(double))
            {
                return "Double";
            }
            else if (type == typeof(float))
            {
                return "Float";
            }
            else if (type == typeof(string))
            {
                return "String";
            }
            else if (type == typeof(int))
            {
                return "Integer";
            }
            else if (type == typeof(short))
            {
                return "Short";
            }
            else if (type == typeof(bool))
            {
                return "Bool";
            }
            else if (type == typeof(IStreamedObject))
            {
                return "Stream";
            }
            throw new NotSupportedException(String.Format("Objects of type: {0} cannot be serialized in the PimDocument.", type.AssemblyQualifiedName));
        }

        /// <summary>
        /// Names the wrapper element for a single value by its runtime type. Null is written as an
        /// ObjectRef, which reads back as a null reference, and registered record types use
        /// Element.
        /// </summary>
        private string GetChildElemNameFromObjectType(object elemObj)
        {
            // Special case for real null object
            if (elemObj == null)
            {
                return "ObjectRef";
            }

            if (elemObj is ProjectObject)
            {
                return "ObjectRef";
            }
            else if (elemObj is double)
            {
                return "Double";
            }
            else if (elemObj is float)
            {
                return "Float";
            }
            else if (elemObj is string)
            {
                return "String";
            }
            else if (elemObj is int)
            {
                return "Integer";
            }
            else if (elemObj is short)
            {
                return "Short";
            }
            else if (elemObj is bool)
            {
                return "Bool";
            }
            else if (elemObj is IStreamedObject)
            {
                return "Stream";
            }
            else
            {
                var objType = elemObj.GetType();
                var pimTypeInfo = PimTypeInfo.FromType(objType);
                if (pimTypeInfo != null && pimTypeInfo.Class == PimTypeInfo.TypeClass.Record)
                {
                    return "Element";
                }
            }

            throw new NotSupportedException(String.Format("Objects of type: {0} cannot be serialized in the PimDocument.", elemObj.GetType().AssemblyQualifiedName));
        }

        /// <summary>
        /// Unresolved external references of the last load.
        /// </summary>
        List<FailedObjectRef> _failedObjectRefs = new List<FailedObjectRef>();
        /// <summary>
        /// Returns the referenced file path recorded for that object's property during load, or
        /// null when the reference resolved.
        /// </summary>
        public string GetFailedObjectRefDocPath(ProjectObject obj, string property)
        {
            return _failedObjectRefs.Where((f) => (f.Object == obj && f.Property == property)).Select((f) => f.DocPath).SingleOrDefault();
        }

        /// <summary>
        /// Opens an entry of the archive being loaded. Outside LoadZipAsync, or for a name that
        /// does not exist, it returns null.
        /// </summary>
        internal Stream GetZipEntry(string name)
        {
            if (_zipArchive != null)
            {
                var entry = _zipArchive.GetEntry(name);
                if (entry != null)
                {
                    return entry.Open();
                }
            }
            return null;
        }

        /// <summary>
        /// Throws OperationCanceledException between load phases once the caller's token is
        /// canceled.
        /// </summary>
        private void CheckCancellation()
        {
            if (_cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException(_cancellationToken);
            }
        }

        // Saving
        private int _nextRefDocId = 1;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Read by documents that reference this one: when set, it replaces the computed relative
        /// path in their DocRef.
        /// </summary>
        public string OverrideRelativeLocation { get; set; }

        /// <summary>
        /// File currently inside LoadAsync. It is saved and restored around each load, so after a
        /// nested load of a referenced document it names the outer file again.
        /// </summary>
        public static string CurrentlyLoadingDocument { get; private set; }

        /// <summary>
        /// Read-only simply means that no handle is held. The setter only accepts true, which
        /// releases the handle; passing false throws.
        /// </summary>
        public bool ReadOnly
        {
            get { return _fileHandle == null; }
            set
            {
                if (!value)
                    throw new ArgumentException();

                if (_fileHandle != null)
                {
                    _fileHandle.Dispose();
                    _fileHandle = null;
                }
            }
        }

        internal bool IsZipFile
        {
            get { return _isZipFile; }
        }

        /// <summary>
        /// Releases the handle, removes the autosave file unless KeepAutoSaveOnClose is set, and
        /// unregisters the document.
        /// </summary>
        public void Close()
        {
            if (_fileHandle != null)
            {
                _fileHandle.Close();
                _fileHandle.Dispose();
                _fileHandle = null;
            }
            if (!KeepAutoSaveOnClose)
            {
                DeleteAutoSaveFile();
            }
            PimDocumentManager.RemoveDocument(this);
        }

        /// <summary>
        /// With allowExisting, an already loaded document of the same type is returned without
        /// reading the file; one of another type is ignored. Otherwise a new document reads the
        /// file, is registered, and has its root marked not new. It returns null when no object
        /// matched the root ID, and reports progressEnd after a completed load.
        /// </summary>
        public static async Task<PimDocument> LoadAsync(string fileName, string docType, bool readOnly, bool allowExisting, Guid? requiredGuid, CancellationToken cancellationToken, ProgressNotification progressDelegate, double progressStart, double progressEnd)
        {
            if (allowExisting)
            {
                var existingDoc = PimDocumentManager.FindLoadedDocument(String.Empty, fileName, String.Empty);
                if (existingDoc != null)
                {
                    if (existingDoc.DocumentType == docType)
                    {
                        return existingDoc;
                    }
                }
            }

            Project.RaiseBeforeLoadProjectFile(fileName);

            var pdoc = new PimDocument();
            pdoc._externalProgress = progressDelegate;
            pdoc._progressStart = progressStart;
            pdoc._progressEnd = progressEnd;
            pdoc._curProgress = progressStart;
            pdoc._cancellationToken = cancellationToken;
            string prevDoc = CurrentlyLoadingDocument;
            CurrentlyLoadingDocument = fileName;
            try
            {
                await pdoc.InternalLoadAsync(fileName, docType, readOnly, requiredGuid);
            }
            finally
            {
                CurrentlyLoadingDocument = prevDoc;
            }

            if (progressDelegate != null)
            {
                progressDelegate(progressEnd);
            }
            if (pdoc.RootObject == null)
            {
                return null;
            }
            PimDocumentManager.AddDocument(pdoc);
            pdoc.RootObject.IsNew = false;
            return pdoc;
        }

        /// <summary>
        /// Opens the file, locking it against other writers unless readOnly, detects zip or the
        /// older storage format, and loads it. Loads of a Station, or of a document required by
        /// GUID, run with undo delta recording suspended, and the undo history is cleared
        /// afterwards. A read-only load releases the handle at the end.
        /// </summary>
        private async Task InternalLoadAsync(string fileName, string docType, bool readOnly, Guid? requiredGuid)
        {
            if (_externalProgress != null)
            {
                _externalProgress(_curProgress);
            }

            if (!readOnly)
            {
                // An autosave file is offered only for writable loads.
                CheckAutoSave(fileName);
            }

            try
            {
                _fileHandle = File.Open(fileName, FileMode.Open, readOnly ? FileAccess.Read : FileAccess.ReadWrite, readOnly ? FileShare.ReadWrite | FileShare.Delete : FileShare.Read);
            }
            catch (IOException ex)
            {
                // Only a plain IOException, such as a sharing violation, is handled; subclasses
                // such as FileNotFoundException pass through. If a ProjectFileLocked handler
                // answers, loading is either canceled or retried read-only. Otherwise the error
                // becomes UnauthorizedAccessException.
                if(ex.GetType() == typeof(IOException))
                {
                    bool cancel;
                    if (!readOnly && Project.RaiseProjectFileLocked(fileName, out cancel))
                    {
                        if (cancel)
                        {
                            throw new OperationCanceledException();
                        }

                        await InternalLoadAsync(fileName, docType, true, requiredGuid);
                        return;
                    }
                    
                    throw new UnauthorizedAccessException(ex.Message, ex);

                }
                else
                {
                    throw;
                }
            }

            _fileName = fileName;
            PimFileFormat fileFormat = PimFileFormatChecker.GetFileFormat(_fileHandle);
            // The format is read from the file content, not from its name.
            _isZipFile = fileFormat == PimFileFormat.Zip;

            bool suspendUndo = docType == "Station" || requiredGuid != null;
            if (suspendUndo)
            {
                UndoManager.SuspendDeltaState();
            }

            try
            {
                if (_isZipFile)
                {
                    await LoadZipAsync(_fileHandle, _fileHandle.Length, docType, readOnly, requiredGuid);
                }
                else
                {
                    await LoadStorageAsync(fileName, docType, requiredGuid);
                }
            }
            catch (OperationCanceledException)
            {
                // On cancellation, the handle is closed and any partly loaded root is closed too.
                // Other failures dispose the handle before rethrowing.
                _fileHandle.Close();
                if (_rootObject != null)
                {
                    _rootObject.Close();
                }
                throw;
            }
            catch
            {
                _fileHandle.Dispose();
                _fileHandle = null;
                throw;
            }
            finally
            {
                if (suspendUndo)
                {
                    UndoManager.ResumeDeltaState();
                }

                if (suspendUndo)
                {
                    UndoManager.Clear();
                }
            }

            if (readOnly)
            {
                _fileHandle.Dispose();
                _fileHandle = null;
            }
        }

        /// <summary>
        /// Offers an autosave file lying next to the document. The handler can cancel the load,
        /// repair the file from the autosave, or have the autosave discarded.
        /// </summary>
        private void CheckAutoSave(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            string autoSavePath = GetAutoSaveFileName(fileName);

            if (!File.Exists(autoSavePath))
            {
                return;
            }

            bool cancel;
            bool repair;
            Project.RaiseAutoSaveAvailable(this, out cancel, out repair);
            if (cancel)
            {
                throw new OperationCanceledException();
            }

            if (repair)
            {
                // Repair extracts the main archive and then the autosave archive into one folder,
                // so autosaved entries overwrite older ones. The original is kept as a .bak,
                // replacing any earlier one, and the folder is zipped back under the original
                // name. Example: cell.x with cell.rsautosave gives a merged cell.x and cell.x.bak.
                string tempPath = fileName + "_repair";
                using (Ionic.Zip.ZipFile mainFile = Ionic.Zip.ZipFile.Read(fileName))
                {
                    mainFile.ExtractAll(tempPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }

                using (Ionic.Zip.ZipFile autoFile = Ionic.Zip.ZipFile.Read(autoSavePath))
                {
                    autoFile.ExtractAll(tempPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }

                if (File.Exists(fileName + ".bak"))
                {
                    File.Delete(fileName + ".bak");
                }

                File.Move(fileName, fileName + ".bak");

                System.IO.Compression.ZipFile.CreateFromDirectory(tempPath, fileName, System.IO.Compression.CompressionLevel.Optimal, false, new BackwardToForwardSlashEncoder());
                try
                {
                    // Clean-up failures are ignored, since the repaired file is already in place.
                    System.IO.Directory.Delete(tempPath, true);
                    File.Delete(autoSavePath);
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    File.Delete(autoSavePath);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads one stream of an older storage file. A stream marked Deflate is decompressed on
        /// the fly, with its length taken from the Size attribute; any other stream is read as it
        /// is.
        /// </summary>
        private void LoadStorageStream(IStreamedObject streamedObj, string streamId, XElement elem)
        {
            var stream = _comStorage.OpenSubStream(streamId.ToString());
            double streamProgressDelta = CalcProgressDelta(stream.Length);

            XAttribute compressionAttr = elem.Attribute("Compression");
            if (compressionAttr != null && compressionAttr.Value == "Deflate")
            {
                long uncompressedSize = long.Parse(elem.Attribute("Size").Value);

                // Skip DeflateStream header
                byte[] header = new byte[2];
                // DeflateStream expects raw deflate data, so the two leading bytes are consumed
                // before it wraps the stream.
                stream.Read(header, 0, 2);

                DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress, false);
                streamedObj.Load(this, deflateStream, uncompressedSize, _externalProgress, _curProgress, _curProgress + streamProgressDelta);
            }
            else
            {
                streamedObj.Load(this, stream, stream.Length, _externalProgress, _curProgress, _curProgress + streamProgressDelta);
            }

            _curProgress += streamProgressDelta;

            stream.Dispose();
        }

        /// <summary>
        /// Moves the open document file to newFileName and reopens it for writing. With no handle,
        /// only the name changes. A failure is logged and swallowed, which can leave the handle
        /// null, so the document then reports read-only.
        /// </summary>
        public void Rename(string newFileName)
        {
            // This assumes that the new filename has already been saved as
            if (_fileHandle == null)
            {
                _fileName = newFileName;
                return;
            }

            try
            {
                // Workaround for not properly closing filestreams.
                _fileHandle.Dispose();
                _fileHandle = null;

                File.Move(_fileName, newFileName);
                var fileHandle = File.Open(newFileName, FileMode.Open, FileAccess.Write, FileShare.Read);

                _fileHandle = fileHandle;
                _fileName = newFileName;
            }
            catch (Exception e)
            {
                ApplicationLogger.LogException(e);
            }
        }

        /// <summary>
        /// Updates the existing archive in place. Only streams that are dirty or have no entry yet
        /// are rewritten, PIM.xml and metadata are replaced, and entries of streams no longer
        /// referenced are removed. Documents in the older format, or flagged _forceFullSave, go
        /// through SaveAs instead.
        /// </summary>
        public void Save()
        {
            if (String.IsNullOrEmpty(_fileName))
            {
                throw new System.InvalidOperationException();
            }

            if (ReadOnly)
            {
                throw new UnauthorizedAccessException("Document is read-only");
            }

            if (!IsZipFile || _forceFullSave)
            {
                _forceFullSave = false;
                SaveAs(_fileName, false);
                return;
            }

            // Streams are saved when SaveAs() is called in such a case.

            _clearStreamDirtyFlags = true;
            _touchedStreams = new HashSet<IStreamedObject>();
            _saveMode = PimSaveMode.Save;
            // The handle is released so Ionic can rewrite the file; the finally block reopens it
            // for writing even when saving fails.
            _fileHandle.Dispose();
            _fileHandle = null;
            try
            {
                using (_zipFile = new Ionic.Zip.ZipFile(_fileName))
                {
                    _zipFile.CompressionLevel = (Ionic.Zlib.CompressionLevel)CompressionLevel;
                    _zipFile.UseZip64WhenSaving = Ionic.Zip.Zip64Option.AsNecessary;
                    // Entries under AutoSave/Streams/ replace the stream of the same name, with
                    // the 9-character prefix "AutoSave/" cut off, so AutoSave/Streams/abc.s
                    // becomes Streams/abc.s. All other AutoSave/ entries are then dropped.
                    var autoSaveStreams = _zipFile.Where((ze) => ze.FileName.StartsWith("AutoSave/Streams/")).ToList();
                    foreach (Ionic.Zip.ZipEntry autoSaveStream in autoSaveStreams)
                    {
                        string trueStreamPath = autoSaveStream.FileName.Substring(9);
                        if (_zipFile[trueStreamPath] != null) 
                        {
                            _zipFile.RemoveEntry(trueStreamPath);
                        }
                        autoSaveStream.FileName = trueStreamPath;
                    }

                    var autoSaveFiles = _zipFile.Where((ze) => ze.FileName.StartsWith("AutoSave/")).ToList();
                    _zipFile.RemoveEntries(autoSaveFiles);

                    var memStream = new MemoryStream();
                    
                    var writer = new XmlTextWriter(memStream, Encoding.UTF8);
                    SaveXml(writer, _docType);
                    writer.Close();
                    if (_zipFile["PIM.xml"] != null)
                    {
                        _zipFile.RemoveEntry("PIM.xml");
                    }
                    _zipFile.AddEntry("PIM.xml", memStream.ToArray());

                    // Any tracked stream that SaveXml did not touch is no longer referenced from
                    // the tree. Its entry and id are removed, and the object is disposed if it
                    // allows that.
                    var deletedStreams = _streamObjToId.Keys.Except(_touchedStreams).Select((s) => new { Obj = s, Id = _streamObjToId[s] }).ToArray();
                    foreach (var stream in deletedStreams)
                    {
                        string zipEntryName = GetStreamName(stream.Obj, stream.Id);
                        if (_zipFile[zipEntryName] != null)
                        {
                            _zipFile.RemoveEntry(zipEntryName);
                        }

                        _streamObjToId.Remove(stream.Obj);

                        if (stream.Obj is IDisposable && stream.Obj.DisposeIfUnused)
                        {
                            ((IDisposable)stream.Obj).Dispose();
                        }
                    }

                    if (_streamObjToId.Count < 5000)
                    {
                        // Use single thread for small files
                        _zipFile.ParallelDeflateThreshold = 0;
                    }

                    SaveMetaData();

                    _zipFile.Save();
                }
            }
            finally
            {
                _fileHandle = File.Open(_fileName, FileMode.Open, FileAccess.Write, FileShare.Read);
                _zipFile = null;
                _touchedStreams = null;
                _saveMode = PimSaveMode.None;
            }

            DeleteAutoSaveFile();
        }

        /// <summary>
        /// Writes a complete new archive to fileName. With copy false, the document switches to the
        /// new file and keeps it open as its handle. With copy true, the old handle and name stay
        /// and only a snapshot is written. Stream ids are reset, so every stream is written under a
        /// new id. On failure, the name, copy flag and mode are restored before rethrowing.
        /// </summary>
        public void SaveAs(string fileName, bool copy)
        {
            if (!copy)
            {
                if (_fileHandle != null)
                {
                    _fileHandle.Dispose();
                    _fileHandle = null;
                }
            }

            _clearStreamDirtyFlags = !copy;

            FileStream fileStream;
            try
            {
                fileStream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            catch (IOException ex)
            {
                // As when loading, a plain IOException becomes UnauthorizedAccessException, while
                // subclasses pass through.
                if (ex.GetType() == typeof(IOException))
                {
                    throw new UnauthorizedAccessException(ex.Message, ex);
                }
                else
                {
                    throw;
                }
            }

            // DocIDs restart at 1 for the new file, and the empty id table makes
            // WriteStreamedObject create a fresh id for each stream.
            _nextRefDocId = 1;
            _streamObjToId.Clear();
            _saveMode = PimSaveMode.SaveAs;
            var prevFileName = _fileName;
            _fileName = fileName;
            IsSavingCopy = copy;
            if (copy)
            {
                // Force full save since the referenced project paths and the save paths have changed.
                _forceFullSave = true;
            }

            try
            {
            using (_zipFile = new Ionic.Zip.ZipFile())
            {
                _zipFile.CodecBufferSize = 1024 * 1024;
                _zipFile.CompressionLevel = (Ionic.Zlib.CompressionLevel)CompressionLevel;
                _zipFile.UseZip64WhenSaving = Ionic.Zip.Zip64Option.AsNecessary;

                MemoryStream memStream = new MemoryStream();

                var writer = new XmlTextWriter(memStream, Encoding.UTF8);
                SaveXml(writer, _docType);
                writer.Close();

                _zipFile.AddEntry("PIM.xml", memStream.ToArray());

                SaveMetaData();

                // The ParallelDeflate app setting "disabled" takes precedence over the
                // stream-count rule.
                if (ConfigurationManager.AppSettings["ParallelDeflate"] == "disabled")
                {
                    // Forcibly disable parallel deflate.
                    _zipFile.ParallelDeflateThreshold = -1;
                }
                else if (_streamObjToId.Count < 5000)
                {
                    // Use single thread for small files
                    _zipFile.ParallelDeflateThreshold = 0;
                }

                fileStream.SetLength(0);
                _zipFile.Save(fileStream);
                fileStream.Flush();
            }
            }
            catch
            {
                fileStream.Dispose();
                _zipFile = null;
                _fileName = prevFileName;
                IsSavingCopy = false;
                _saveMode = PimSaveMode.None;
                throw;
            }

            _zipFile = null;

            if (copy)
            {
                fileStream.Dispose();
                _fileName = prevFileName;
            }
            else
            {
                // The written stream becomes the document's handle and keeps the new file locked.
                _fileHandle = fileStream;
                _isZipFile = true;
            }

            IsSavingCopy = false;

            _saveMode = PimSaveMode.None;

            if (!copy)
            {
                DeleteAutoSaveFile();
            }
        }

        /// <summary>
        /// Writes changed streams, a fresh PIM.xml and metadata into the separate .rsautosave
        /// archive, leaving the document file untouched. It returns false for documents in the
        /// older format. Writing any stream forces the next Save to be full. The autosave flag is
        /// set even if writing fails, so a later save or close tries to delete the file.
        /// </summary>
        public bool AutoSave()
        {
            if (String.IsNullOrEmpty(_fileName))
            {
                throw new System.InvalidOperationException();
            }

            if (ReadOnly)
            {
                throw new UnauthorizedAccessException();
            }

            if (!IsZipFile)
            {
                return false;
            }

            _clearStreamDirtyFlags = true;
            _touchedStreams = new HashSet<IStreamedObject>();
            _saveMode = PimSaveMode.AutoSave;
            try
            {
                string fileName = GetAutoSaveFileName();
                using (_zipFile = new Ionic.Zip.ZipFile(fileName))
                {
                    _zipFile.CompressionLevel = (Ionic.Zlib.CompressionLevel)CompressionLevel;
                    _zipFile.UseZip64WhenSaving = Ionic.Zip.Zip64Option.AsNecessary;

                    MemoryStream memStream = new MemoryStream();

                    var writer = new XmlTextWriter(memStream, Encoding.UTF8);
                    SaveXml(writer, _docType);
                    writer.Close();
                    if (_zipFile["PIM.xml"] != null)
                    {
                        _zipFile.RemoveEntry("PIM.xml");
                    }
                    _zipFile.AddEntry("PIM.xml", memStream.ToArray());

                    // Overwrites if file exists.
                    SaveMetaData();

                    if (_streamObjToId.Count < 5000)
                    {
                        // Use single thread for small files
                        _zipFile.ParallelDeflateThreshold = 0;
                    }

                    _zipFile.Save();
                }
            }
            finally
            {
                _zipFile = null;
                _touchedStreams = null;
                _hasAutoSaveData = true;
                _saveMode = PimSaveMode.None;
            }

            return true;
        }

        /// <summary>
        /// Deletion errors are ignored and leave the flag set, so the next save or close tries
        /// again.
        /// </summary>
        private void DeleteAutoSaveFile()
        {
            if (!_hasAutoSaveData)
            {
                return;
            }

            string fileName = GetAutoSaveFileName();

            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                _hasAutoSaveData = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Example: C:\p\cell.x gives C:\p\cell.rsautosave. Passing a name lets CheckAutoSave use
        /// it before _fileName is set.
        /// </summary>
        private string GetAutoSaveFileName(string fileName = null)
        {
            fileName = (fileName ?? _fileName);
            return Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".rsautosave");
        }

        /// <summary>
        /// Writes MetaData.xml from the root's DocumentInfo, and Preview.png from its preview
        /// image, replacing existing entries; _zipFile must be set. History times are stored as
        /// DateTime.ToBinary values. Nothing is written when DocumentInfo is null.
        /// </summary>
        private void SaveMetaData()
        {
            // Save info
            DocumentInfo info = _rootObject.DocumentInfo;
            if (info != null)
            {
                MemoryStream memStream = new MemoryStream();
                XmlTextWriter txtWriter = new XmlTextWriter(memStream, Encoding.UTF8);
                txtWriter.WriteStartDocument();
                txtWriter.WriteStartElement("MetaData");
                txtWriter.WriteElementString("Title", info.Title);
                txtWriter.WriteElementString("Author", info.Author);
                txtWriter.WriteElementString("Revision", info.Revision);
                txtWriter.WriteElementString("Comments", info.Comments);
                txtWriter.WriteElementString("Type", info.Type);
                txtWriter.WriteElementString("SaveVersion", DRAVEVIO.Robotics.RobotStudio.RobotStudioAPI.Version.ToString());

                foreach (var historyEntry in info.History)
                {
                    txtWriter.WriteStartElement("HistoryEntry");
                    txtWriter.WriteElementString("Time", XmlConvert.ToString(historyEntry.Time.ToBinary()));
                    txtWriter.WriteElementString("User", historyEntry.User);
                    txtWriter.WriteElementString("Comments", historyEntry.Comments);
                    txtWriter.WriteEndElement();
                }
                txtWriter.WriteEndElement();
                txtWriter.WriteEndDocument();
                txtWriter.Close();

                string metaEntryName = "MetaData.xml";
                if (_zipFile[metaEntryName] != null)
                {
                    _zipFile.RemoveEntry(metaEntryName);
                }
                _zipFile.AddEntry(metaEntryName, memStream.ToArray());

                if (info.Preview != null)
                {
                    memStream = new MemoryStream();
                    info.Preview.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);

                    metaEntryName = "Preview.png";
                    if (_zipFile[metaEntryName] != null)
                    {
                        _zipFile.RemoveEntry(metaEntryName);
                    }
                    _zipFile.AddEntry(metaEntryName, memStream.ToArray());
                }
            }
        }

        /// <summary>
        /// Writes PIM.xml in order: header, history with a new entry for this save, root id,
        /// objects by ascending id, then referenced documents. ReferencedDocuments comes last
        /// because GetRefDocId fills _mapRefDocdIds while the objects are written. Every object's
        /// BeforeSave runs before the first object is written.
        /// </summary>
        private void SaveXml(XmlWriter wr, string docType)
        {
            _mapRefDocdIds = new Dictionary<PimDocument, int>();
            // Objects created since the last save get their ids here, so the NextUnusedID written
            // below already counts them.
            _mapIdToObject = GetIdToObjectTable(true);

            var idToObjMap = new SortedList();
            foreach (KeyValuePair<int, ProjectObject> kvp in _mapIdToObject)
            {
                idToObjMap.Add(kvp.Key, kvp.Value);
            }

            wr.WriteStartDocument();
            wr.WriteStartElement("PIMDocument", "urn:dravevio-robotics-pim");
            wr.WriteAttributeString("DocumentType", docType);
            wr.WriteAttributeString("Version", _documentVersion.ToString());
            wr.WriteAttributeString("SaveVersion", DRAVEVIO.Robotics.RobotStudio.RobotStudioAPI.Version.ToString());

            // Each save adds an entry with a new GUID. Documents referencing this one store that
            // GUID and require it in the history when they load it later.
            var newHistoryEntry = new HistoryEntry
            {
                UserName = Environment.UserName,
                Time = DateTime.UtcNow,
                Guid = Guid.NewGuid(),
                HighestId = (_nextId - 1)
            };

            _historyEntries.Add(newHistoryEntry); 

            wr.WriteStartElement("DocumentHistory");
            foreach (HistoryEntry entry in _historyEntries)
            {
                wr.WriteStartElement("HistoryEntry");
                wr.WriteAttributeString("User", entry.UserName);
                wr.WriteAttributeString("Time", entry.Time.ToString("s"));
                wr.WriteAttributeString("GUID", entry.Guid.ToString("B").ToUpperInvariant());
                wr.WriteAttributeString("HighestID", entry.HighestId.ToString());
                wr.WriteEndElement();
            }

            if (IsSavingCopy)
                _historyEntries.RemoveAt(_historyEntries.Count - 1);

            wr.WriteEndElement();

            wr.WriteStartElement("RootObject");
            wr.WriteAttributeString("ID", _rootObject.PimId.ToString());
            wr.WriteEndElement();

            // Allow objects to prepare before save
            foreach (DictionaryEntry entry in idToObjMap)
            {
                ((ProjectObject)entry.Value).BeforeSave(this);
            }

            wr.WriteStartElement("Objects");
            wr.WriteAttributeString("NextUnusedID", _nextId.ToString());
            foreach (DictionaryEntry entry in idToObjMap)
            {
                WriteObjectToXml(wr, (ProjectObject)entry.Value);
            }
            wr.WriteEndElement();

            wr.WriteStartElement("ReferencedDocuments");
            foreach (KeyValuePair<PimDocument, int> kvp in _mapRefDocdIds)
            {
                // Example: this file in C:\a\b and a referenced file C:\a\c\lib.x give
                // RelativeLocation ..\c\lib.x; on a different drive, the full path is written.
                string sourceDirectory = Path.GetDirectoryName(_fileName);
                string relativeLocation = kvp.Key.OverrideRelativeLocation ?? RelativePathTo(sourceDirectory, kvp.Key.FileName);

                // Get document GUID
                var refGuid = kvp.Key._historyEntries.Last().Guid;
                
                wr.WriteStartElement("DocRef");
                wr.WriteAttributeString("ID", kvp.Value.ToString());
                wr.WriteAttributeString("DocumentType", kvp.Key._docType);
                wr.WriteAttributeString("Location", PimDocumentManager.ApplyPathMappings(kvp.Key.FileName));
                wr.WriteAttributeString("RelativeLocation", relativeLocation);
                wr.WriteAttributeString("GUID", refGuid.ToString("B").ToUpperInvariant());
                wr.WriteEndElement();
            }
            wr.WriteEndElement();

            wr.WriteEndElement();
            wr.WriteEndDocument();
            
            _mapIdToObject = null;
            _mapRefDocdIds = null;
        }

        /// <summary>
        /// Writes one element named after the type's persistent name, carrying the object's ID.
        /// Types without PimTypeInfo are not written at all.
        /// </summary>
        private void WriteObjectToXml(XmlWriter wr, ProjectObject obj)
        {
            var pimTypeInfo = PimTypeInfo.FromType(obj.GetType());

            if (pimTypeInfo == null)
            {
                return;
            }

            if (pimTypeInfo.PersistentName == null)
            {
                // This object is persisted as a child member of its parent
                return;
            }

            wr.WriteStartElement(pimTypeInfo.PersistentName);
            wr.WriteAttributeString("ID", obj.PimId.ToString());

            var objType = obj.GetType();
            WriteObjectAttributes(wr, objType, obj);

            wr.WriteEndElement();
        }

        /// <summary>
        /// Writes every non-obsolete persistent field of obj. A type with a proxy PimType is first
        /// converted to the proxy through op_Implicit, and the proxy's fields are written instead.
        /// </summary>
        private void WriteObjectAttributes(XmlWriter wr, Type type, object obj)
        {
            var myTypeInfo = PimTypeInfo.FromType(type);
            if (myTypeInfo.PimType != null)
            {
                obj = myTypeInfo.PimType.InvokeMember("op_Implicit",
                                                      BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                                                      Type.DefaultBinder, null, new[] { obj }); 
                myTypeInfo = PimTypeInfo.FromType(myTypeInfo.PimType);
            }

            foreach (PimPropertyTypeInfo propInfo in myTypeInfo.Properties)
            {
                if (!propInfo.Obsolete)
                {
                    object propVal = propInfo.Field.GetValue(obj);
                    WritePropertyElement(wr, propInfo.PersistentPropertyName, propInfo.Field.FieldType, propVal);
                }
            }
        }

        private void WritePropertyElement(XmlWriter wr, string elemName, Type type, object value)
        {
            WritePropertyElement(wr, elemName, type, value, null);
        }

        /// <summary>
        /// Writes one element named elemName that holds value as its declared type. The cases
        /// mirror those in ReadPropertyElement, so the output reads back.
        /// </summary>
        private void WritePropertyElement(XmlWriter wr, string elemName, Type type, object value, Type replaceWith)
        {
            var typeInfo = PimTypeInfo.FromType(type);
            wr.WriteStartElement(elemName);
            if (type == typeof(bool))
            {
                wr.WriteAttributeString("Value", (bool)value ? "true" : "false");
            }
            else if (type.IsPrimitive)
            {
                wr.WriteAttributeString("Value", value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : "");
            }
            else if (type == typeof(string))
            {
                wr.WriteAttributeString("Value", value != null ? (string)value : "");
            }
            else if (typeInfo?.Class == PimTypeInfo.TypeClass.ProjectObject)
            {
                ProjectObject po = (ProjectObject)value;

                // A reference inside this document gets DocID -1, and one into another document
                // gets that document's DocID. Example: object 42 of a library that GetRefDocId
                // assigns 1 is written as DocID="1" ID="42". Null is written as DocID -1 and ID
                // -1.
                if (po == null || po.ContainingProject == _rootObject)
                {
                    wr.WriteAttributeString("DocID", _nullStreamId);
                }
                else
                {
                    // Objects not in the current project are stored as external references.
                    // If the referenced project wasn't saved prior to this save, a reference document id
                    // is still given (which tells you where to try to load the object from).
                    // When the user saves the referenced project (via references in Library Browser), the referenced project in the PIM
                    // file will get its file path updated and you will get a document id.

                    if (po.ContainingProject != null)
                    {
                        // When GetRefDocId returns -1, the error is logged and DocID -1 is written
                        // with the object's own id, which the reader treats as a local id.
                        int refDocId = GetRefDocId(po);
                        if (refDocId == -1)
                        {
                            ApplicationLogger.LogError("Tried to save reference to an object that belongs to a nonpersisted project: " +
                                type.Name + "->" + po.GetType().Name);
                        }
                        wr.WriteAttributeString("DocID", refDocId.ToString());
                    }
                    else
                    {
                        ApplicationLogger.LogError("Tried to save reference to an object that does not belong to a project: " +
                            type.Name + "->" + po.GetType().Name);

                        wr.WriteAttributeString("DocID", _nullStreamId);

                        // This should not really happen since a non-persisted project shall not be referenced.
                        value = null;
                    }
                }

                if (value == null)
                {
                    wr.WriteAttributeString("ID", _nullStreamId);
                }
                else
                {
                    wr.WriteAttributeString("ID", po.PimId.ToString());
                }
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(CmMap<,>))
            {
                if (value != null)
                {
                    var tempArgs = type.GetGenericArguments();
                    Type keyType = tempArgs[0];
                    Type valType = tempArgs[1];
                    IDictionaryEnumerator enumer = ((value as IEnumerable).GetEnumerator()) as IDictionaryEnumerator;

                    while (enumer.MoveNext())
                    {
                        DictionaryEntry kvp = enumer.Entry;

                        // CmList and CmMap does not take child elem name into account,
                        // as long as element names are unique and no conflict arises. 
                        // This is necessary for loading older files. Conflicts are avoided by
                        // keeping one element name per collection type.

                        string elemChildName = "Element";
                        // Entries of a property named Attributes are written as Attribute elements
                        // and all others as Element; the reader accepts either name.
                        if (elemName == "Attributes")
                        {
                            elemChildName = "Attribute";
                        }
                        wr.WriteStartElement(elemChildName);
                        WritePropertyElement(wr, "Key", keyType, kvp.Key);
                        WritePropertyElement(wr, "Value", valType, kvp.Value);
                        wr.WriteEndElement();
                    }
                }
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(CmList<>) ||
                type.IsArray)
            {
                if (value != null)
                {
                    // Only an array wrapped in an object-typed value is named Array. It records
                    // the element type so the reader can type it without a declared field type.
                    if (elemName == "Array")
                    {
                        var valType = value.GetType().GetElementType();
                        string valTypeName;
                        if (valType == typeof(ProjectObject))
                        {
                            valTypeName = "ObjectRef";
                        }
                        else
                        {
                            var valTypeInfo = PimTypeInfo.FromType(valType);
                            if (valTypeInfo != null)
                            {
                                valTypeName = valTypeInfo.PersistentName;

                                // Use persistent name of proxy class
                                if (string.IsNullOrEmpty(valTypeName))
                                {
                                    var proxyTypeInfo = PimTypeInfo.FromType(valTypeInfo.PimType);
                                    if (proxyTypeInfo != null)
                                    {
                                        valTypeName = proxyTypeInfo.PersistentName;
                                    }
                                }
                            }
                            else
                            {
                                valTypeName = GetChildElemNameFromObjectType(valType);
                            }
                        }

                        // Type has to be written, then child elements can be read correctly (type not necessary known)
                        wr.WriteAttributeString("elemType", valTypeName);
                    }

                    var collection = value as IEnumerable;
                    foreach (var childElem in collection)
                    {
                        // Null items are not written.
                        if (childElem != null)
                        {
                            string childElemName = GetChildElemNameFromObjectType(childElem);
                            WritePropertyElement(wr, childElemName, childElem.GetType(), childElem);
                        }
                    }
                }
            }
            else if (typeInfo?.Class == PimTypeInfo.TypeClass.Record)
            {
                if (value != null)
                {
                    if (replaceWith != null)
                    {
                        var replaced = replaceWith.InvokeMember("op_Implicit",
                                                      BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                                                      Type.DefaultBinder, null, new object[] { value });
                        WriteObjectAttributes(wr, replaceWith, replaced);
                    }
                    else
                    {
                        // A record inside an object-typed value carries its persistent name, or
                        // its proxy's, in a type attribute, which the Element case of
                        // ReadPropertyElement needs.
                        if (elemName == "Element")    // Element is a reserved element name
                        {
                            string persistentName = typeInfo.PersistentName;
                            if (string.IsNullOrEmpty(persistentName))
                            {
                                var pimTypeInfo = PimTypeInfo.FromType(typeInfo.PimType);
                                if (pimTypeInfo != null)
                                {
                                    persistentName = pimTypeInfo.PersistentName; // Use persistent name of proxy class
                                }
                            }

                            if (persistentName != null)
                            {
                                wr.WriteAttributeString("type", persistentName);
                            }
                        }
                        WriteObjectAttributes(wr, type, value);
                    }
                }
            }
            else if (typeInfo?.Class == PimTypeInfo.TypeClass.StreamedObject)
            {
                WriteStreamedObject(wr, type, value, typeInfo);
            }
            else if (type == typeof(object))
            {
                // An object-typed value gets a wrapper child named after its runtime type. Arrays
                // are named Array so that the array case writes elemType, and null is written as a
                // null ObjectRef.
                string childElemName;
                if (value != null && value.GetType().IsArray)
                {
                    childElemName = "Array";
                }
                else
                {
                    childElemName = GetChildElemNameFromObjectType(value);
                }
                Type childType = (value != null ? value.GetType() : typeof(ProjectObject));
                WritePropertyElement(wr, childElemName, childType, value);
            }
            else if (type.IsEnum)
            {
                // Enumerations are saved as integers.
                string intVal = Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture).ToString();
                wr.WriteAttributeString("Value", intVal);
            }
            else
            {
                // Types not recognized. Default to converting them to string value.
                wr.WriteAttributeString("Value", value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : "");
            }
            wr.WriteEndElement();
        }

        /// <summary>
        /// Writes the StreamID of a streamed object and, depending on the save mode, its content as
        /// an archive entry. SaveAs writes every stream; Save writes dirty ones and those without
        /// an entry in the archive; AutoSave writes dirty ones and those without an id yet. Any
        /// other stream keeps its id and existing entry.
        /// </summary>
        private void WriteStreamedObject(XmlWriter wr, Type type, object value, PimTypeInfo pimTypeInfo)
        {
            if (value == null || !pimTypeInfo.StreamEnabled)
            {
                wr.WriteAttributeString("StreamID", _nullStreamId);
                return;
            }

            var streamObj = (IStreamedObject)value;
            if (_touchedStreams != null)
            {
                _touchedStreams.Add(streamObj);
            }

            string strStreamId = _streamObjToId.ContainsKey(streamObj) ? _streamObjToId[streamObj] : _nullStreamId;
            string streamSourceName = strStreamId != _nullStreamId ? GetStreamName(streamObj, strStreamId) : null;
            // In Save mode this finds the stream's current entry in the document's own archive,
            // and in AutoSave mode its entry in the autosave archive. Example: a clean stream
            // whose entry exists is not rewritten in Save, and only its id is written.
            Ionic.Zip.ZipEntry streamSourceEntry = !String.IsNullOrEmpty(streamSourceName) ? _zipFile[streamSourceName] : null;

            bool write = false;
            switch (_saveMode)
            {
                case PimSaveMode.SaveAs:
                    write = true;
                    break;

                case PimSaveMode.Save:
                    write = streamObj.IsDirty || streamSourceEntry == null;
                    break;

                case PimSaveMode.AutoSave:
                    // When this is an AutoSave, streamed objects where the id does 
                    // not exist in the _streamObjToId are always considered as new and will
                    // thus be saved

                    write = streamObj.IsDirty || !_streamObjToId.ContainsKey(streamObj);
                    break;

                default:
                    break;
            }

            if (write)
            {
                // Once an autosave entry has been added to the current file, the
                // id no longer corresponds to the destination zip file.

                if (_saveMode == PimSaveMode.AutoSave)
                {
                    _forceFullSave = true;
                }

                if (strStreamId == _nullStreamId)
                {
                    // No id yet, so create a new one.
                    strStreamId = CreateStreamId();
                    streamSourceName = GetStreamName(streamObj, strStreamId);
                }

                if(streamSourceEntry != null)
                {
                    _zipFile.RemoveEntry(streamSourceEntry);
                }

                // Delay-saving streams are serialized by Ionic while the archive itself is being
                // saved, so their content and dirty flag are taken at that moment. Other streams
                // are serialized into memory now.
                if (streamObj.CanDelaySave)
                {
                    _zipFile.AddEntry(streamSourceName, (string entryName, Stream stream) =>
                    {
                        streamObj.Save(stream, _clearStreamDirtyFlags);
                    });
                }
                else
                {
                    using (var tempStream = new MemoryStream())
                    {
                        streamObj.Save(tempStream, _clearStreamDirtyFlags);
                        _zipFile.AddEntry(streamSourceName, tempStream.ToArray());
                    }
                }
                _streamObjToId[streamObj] = strStreamId;
            }

            // The StreamType attribute comes from the PersistentStream attribute on the declared
            // type.
            var persistStreamAttrs = type.GetCustomAttributes(typeof(PersistentStreamAttribute), true);
            var persistStreamAttr = (persistStreamAttrs != null && persistStreamAttrs.Length > 0) ? (PersistentStreamAttribute)persistStreamAttrs[0] : null;
            wr.WriteAttributeString("StreamType", persistStreamAttr.StreamType);
            wr.WriteAttributeString("StreamID", strStreamId);
        }

        private string CreateStreamId()
        {
            return Guid.NewGuid().ToString("N"); // "N" format = string of 32 hex-digits without hypens (eg. d1e7cd1c65bf41ad957a5198ed77b63b)
        }

        // Legacy
        private async Task LoadStorageAsync(string fileName, string docType, Guid? requiredGuid)
        {
            // Reads the older compound-storage format. PIM.xml is a sub-stream, streamed objects
            // load from further sub-streams, and document info comes from the root storage's
            // property set. _fileHandle must be open, because its length is the progress total.
            using (_comStorage = new PimStorage())
            {
                _comStorage.Open(fileName);
                _totalSize = _fileHandle.Length;
                using (var xmlStream = _comStorage.OpenSubStream("PIM.xml"))
                {
                    var loadedIdToObjMap = await LoadXmlAsync(xmlStream, docType, xmlStream.Length, _totalSize, requiredGuid);
                }

                if (_rootObject != null)
                {
                    ComPropertyStorage propStorage = ComPropertyStorage.FromStorage(_comStorage.RootStorage);
                    if (propStorage != null)
                    {
                        _rootObject.DocumentInfo.Populate(propStorage);
                    }
                }
            }
            _comStorage = null;
        }

        /// <summary>
        /// Builds a path to toPath relative to fromDirectory by comparing segments
        /// case-insensitively. Paths on different roots, or with no common first segment, are
        /// returned unchanged. Example: from C:\a\b to C:\a\c\lib.x the common part is C:\a, which
        /// gives ..\c\lib.x.
        /// </summary>
        private static string RelativePathTo(string fromDirectory, string toPath)
        {
            if (fromDirectory == null)
            {
                throw new ArgumentNullException("fromDirectory");
            }
            if (toPath == null)
            {
                throw new ArgumentNullException("toPath");
            }
            bool pathRooted = System.IO.Path.IsPathRooted(fromDirectory) && System.IO.Path.IsPathRooted(toPath);
            if (pathRooted)
            {
                bool different = String.Compare(System.IO.Path.GetPathRoot(fromDirectory), System.IO.Path.GetPathRoot(toPath), true) != 0;
                if (different)
                {
                    return toPath;
                }
            }

            var relativePath = new System.Collections.Specialized.StringCollection();
            string[] fromDirectories = fromDirectory.Split(System.IO.Path.DirectorySeparatorChar);
            string[] toDirectories = toPath.Split(System.IO.Path.DirectorySeparatorChar);

            int length = Math.Min(fromDirectories.Length, toDirectories.Length);
            var lastCommonRoot = -1;

            // find common root
            for (int i = 0; i < length; i++)
            {
                if (String.Compare(fromDirectories[i], toDirectories[i], true) != 0)
                {
                    break;
                }
                lastCommonRoot = i;
            }
            if (lastCommonRoot == -1)
            {
                return toPath;
            }

            // add relative folders in from path
            for (int i = lastCommonRoot + 1; i < fromDirectories.Length; i++)
            {
                // Empty segments, such as one left by a trailing separator, add no "..".
                if (fromDirectories[i].Length > 0)
                    relativePath.Add("..");
            }
            // add to folders to path
            for (int i = lastCommonRoot + 1; i < toDirectories.Length; i++)
            {
                relativePath.Add(toDirectories[i]);
            }
            // create relative path
            var relativeParts = new string[relativePath.Count];
            relativePath.CopyTo(relativeParts, 0);
            string newPath = String.Join(System.IO.Path.DirectorySeparatorChar.ToString(), relativeParts);
            return newPath;
        }

        /// <summary>
        /// Gives each referenced document a DocID the first time one of its objects is written in
        /// this save, counting up from _nextRefDocId. Returns -1 for an object with no project, a
        /// project with no document, a document with no file name, or a Station.
        /// </summary>
        private int GetRefDocId(ProjectObject po)
        {
            if (po.ContainingProject == null)
            {
                return -1;
            }
            var refDoc = po.ContainingProject.PimDocument;
            if (refDoc == null)
            {
                return -1;
            }
            if (String.IsNullOrEmpty(refDoc.FileName) || refDoc.DocumentType == "Station")
            {
                return -1;
            }
            int refId = -1;
            if (!_mapRefDocdIds.TryGetValue(refDoc, out refId))
            {
                refId = _nextRefDocId;
                _nextRefDocId++;
                _mapRefDocdIds.Add(refDoc, refId);
            }
            return refId;
        }

        /// <summary>
        /// Value types, and objects created without passThis, use a constructor with no parameters,
        /// public or not. Otherwise the non-public constructor taking this document is called.
        /// </summary>
        private object CreateObject(Type typeToCreate, bool passThis)
        {
            if (!passThis || typeToCreate.GetTypeInfo().IsValueType)
            {
                return Activator.CreateInstance(typeToCreate, true);
            }
            else
            {
                return Activator.CreateInstance(typeToCreate,
                               BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { this }, null);
            }
        }

        /// <summary>
        /// Worker loop. Each worker opens its own read-only handle and archive, so no two workers
        /// read through the same ZipArchive. Under _lock, it takes the last queued stream until the
        /// queue is empty after adding has completed, or the token is canceled. Progress goes
        /// through a per-worker helper from _parallelProgress.
        /// </summary>
        private void StreamLoadThread()
        {
            if (PimTypeManager.OnThreadInit != null)
            {
                PimTypeManager.OnThreadInit();
            }

            FileStream fileStream = File.Open(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using (ZipArchive zipArch = new ZipArchive(fileStream, ZipArchiveMode.Read, false))
            {
                while (true)
                {
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    PimStreamLoadInfo streamLoadInfo = null;

                    lock (_lock)
                    {
                        if (_streamsToLoad.Count == 0)
                        {
                            if (_streamAddCompleted)
                            {
                                // No more streams to load
                                break;
                            }
                            else
                            {
                                // Wait for more streams
                                Thread.Sleep(10);
                                continue;
                            }
                        }
                        else
                        {
                            int last = _streamsToLoad.Count - 1;
                            streamLoadInfo = _streamsToLoad[last];
                            _streamsToLoad.RemoveAt(last);
                        }
                    }

                    var entry = zipArch.GetEntry(streamLoadInfo.FullName);
                    var progressHelper = _parallelProgress.GetProgressHelper();
                    double streamProgressDelta = CalcProgressDelta(entry.CompressedLength);
                    using (Stream stream = entry.Open())
                    {
                        // The last 0 param will ensure that we dont reuse any progress done in the first phase of 
                        // the progress-reporting process
                        streamLoadInfo.StreamedObject.Load(this, stream, entry.Length, progressHelper.OnProgress, 0, streamProgressDelta);
                    }
                    progressHelper.OnProgress(streamProgressDelta);
                }
            }

            if (PimTypeManager.OnThreadShutdown != null)
            {
                PimTypeManager.OnThreadShutdown();
            }
        }

        /// <summary>
        /// Decides the worker count for a zip load and starts an empty queue. The older storage
        /// format keeps zero workers, so its streams load inline.
        /// </summary>
        private void BeforeReadObjectData(long fileSize)
        {
            if (_zipArchive == null)
            {
                return;
            }
            _numStreamLoadThreads = ComputeNumStreamLoadThreads(fileSize);
            _streamsToLoad = new List<PimStreamLoadInfo>();
        }

        /// <summary>
        /// Runs the queued stream loads by priority group: a higher StreamPriority group finishes
        /// completely before the next one starts. Workers take from the end of a list sorted by
        /// descending size, so the smallest stream in a group is taken first. Example: with one
        /// worker, priority 2 {A 5 MB, B 1 MB} and priority 1 {C} load B, A, then C.
        /// </summary>
        private async Task LoadStreamsAsync()
        {
            if (_zipArchive == null)
            {
                return;
            }

            _parallelProgress = new PimProgress(_externalProgress, _curProgress);

            List<IGrouping<int, PimStreamLoadInfo>> sortedStreamsToLoad;
            lock (_lock)
            {
                // Let threads finish loading when all streams are added
                _streamAddCompleted = true;

                // Sort _streamsToLoad by priority then size in bytes
                sortedStreamsToLoad = _streamsToLoad.OrderByDescending((s) => s.CompressedSize).GroupBy((s) => s.StreamPriority).OrderByDescending((g) => g.Key).ToList();
            }

            if (PimTypeManager.OnThreadRegionBegin != null)
            {
                PimTypeManager.OnThreadRegionBegin(_numStreamLoadThreads);
            }

            foreach (var streamsByLoadPriority in sortedStreamsToLoad)
            {
                _streamsToLoad = new List<PimStreamLoadInfo>(streamsByLoadPriority);

                var streamLoadTasks = new Task[_numStreamLoadThreads];
                for (int i = 0; i < _numStreamLoadThreads; ++i)
                {
                    streamLoadTasks[i] = Task.Factory.StartNew(StreamLoadThread);
                }
                var streamLoadTask = Task.WhenAll(streamLoadTasks);
                // Progress is reported every 10 ms from this context while the workers run.
                while (!streamLoadTask.IsCompleted)
                {
                    _parallelProgress.Report();
                    await Task.Delay(10);
                }
                await streamLoadTask;
            }

            if (PimTypeManager.OnThreadRegionEnd != null)
            {
                PimTypeManager.OnThreadRegionEnd();
            }

            // The sequential progress counter continues from where the workers left it.
            _curProgress = _parallelProgress.CurProgress;
            _parallelProgress = null;
        }

        /// <summary>
        /// Entry-name encoding for the repaired archive. Names passed through GetBytes(string) get
        /// forward slashes, so Streams\abc.s becomes Streams/abc.s.
        /// </summary>
        private class BackwardToForwardSlashEncoder : UTF8Encoding
        {
            public override byte[] GetBytes(string s)
            {
                s = s.Replace('\\', '/');
                return base.GetBytes(s);
            }
        }
    }
}
