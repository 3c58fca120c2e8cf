/*
 * Holds the records used while loading referenced documents, and a reflection-built registry of
 * persistable types. PimTypeInfo caches each type's persistent name, its class and the persistent
 * fields of it and its bases. PimTypeManager scans types for the persistent attributes and
 * registers their info. It also maps persistent names to object creators, which CreateObject looks
 * up when content is read. PimProgress lets several workers add their progress into one shared
 * total.
 */
using DRAVEVIO.Robotics.RobotStudio;
using RobotStudio.API.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RobotStudio.API.Persistence
{
    #region RefDocInfo
    internal class RefDocInfo
    {
        public int Id;
        public string Uri;
        public Int64 Size;
        public Guid Guid;
        public string DocType;
        public PimDocument PimDocument;
        public Dictionary<int, ProjectObject> IdToObjectTable;
    }
    #endregion

    #region RefDocResult
    /// <summary>
    /// Result of FindReferencedDocumentAsync: either an already open document with FileSize left at
    /// 0, or the resolved path and its file length.
    /// </summary>
    internal class RefDocResult
    {
        public PimDocument AlreadyLoadedDoc;
        public string ActualUri;
        public Int64 FileSize;
    }
    #endregion

    #region HistoryEntry
    internal class HistoryEntry
    {
        public string UserName;
        public DateTime Time;
        public Guid Guid;
        public int HighestId;   // Needed when id's are mapped from import docs

    }
    #endregion

    #region FailedObjectRef
    internal class FailedObjectRef
    {
        public ProjectObject Object;
        public string Property;
        public string DocPath;

    }
    #endregion

    #region InvalidGuidException
    internal class InvalidGuidException : Exception
    {
        public InvalidGuidException()
        {
        }
    }
    #endregion

    #region PimProgress
   
    /// <summary>
    /// Sums progress from several helpers into one total, starting at the given value. Helpers add
    /// deltas under a shared lock, and Report forwards the total to the external callback.
    /// </summary>
    internal class PimProgress
    {

        public class PimProgressInternal
        {
            private double _curProgress;
            private PimProgress _parent;


            public PimProgressInternal(PimProgress parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Adds only the change since this helper's last call, starting from 0. For example,
            /// calls with 0.2 and then 0.5 add 0.2 and then 0.3, raising the parent by 0.5 in all.
            /// </summary>
            public void OnProgress(double progress)
            {
                double diff = progress - _curProgress;
                _curProgress = progress;
                lock(_parent._lock)
                {
                    _parent._curProgress += diff;
                }

            }
        }
       
        private ProgressNotification _externalProgress;
        private double _curProgress;
        private object _lock = new object();
        public PimProgress(ProgressNotification progress, double start)
        {
            this._externalProgress = progress;
            this._curProgress = start;
        }

        public double CurProgress
        {
            get
            {
                lock(_lock)
                {
                    return _curProgress;
                }
            }
        }

        public PimProgressInternal GetProgressHelper()
        {
            PimProgressInternal p = new PimProgressInternal(this);
            return p;
        }

        /// <summary>
        /// Does nothing without a callback. It copies the total under the lock and invokes the
        /// callback outside it.
        /// </summary>
        public void Report()
        {
            if (_externalProgress == null)
                return;
            double cur;

            lock(_lock)
            {
                cur = _curProgress;
            }
            _externalProgress(cur);
            
        }
    }

    #endregion

    #region PimStreamLoadInfo
    internal class PimStreamLoadInfo
    {
        public PimStreamLoadInfo(string name, IStreamedObject obj, int prio, Int64 comprSize)
        {
            this.FullName = name;
            this.StreamedObject = obj;
            this.StreamPriority = prio;
            this.CompressedSize = comprSize;
        }
        public string FullName { get; private set; }
        public IStreamedObject StreamedObject { get; private set; }
        public int StreamPriority { get; private set; }
        public Int64 CompressedSize { get; private set; }
    }
    #endregion

    #region PimTypeInfo

    #region PimPropertyTypeInfo
    internal class PimPropertyTypeInfo
    {
        public FieldInfo Field;
        public string PersistentPropertyName;
        public PimConvert Convert;
        public bool Obsolete;
    }

    #endregion

    internal class PimTypeInfo
    {
        #region properties

        public Type Type { get; private set; }
        public Type PimType { get; private set; }
        public string PersistentName { get; private set; }
        public TypeClass Class { get; private set; }
        public bool StreamEnabled { get; set; }

        public int StreamPriority { get; private set; }
        public string StreamSuffix { get; private set; }

        #endregion

        public enum TypeClass
        {
            ProjectObject,
            StreamedObject,
            Record
        }
        #region statics
        private static Dictionary<Type, PimTypeInfo> _typeToTypeInfo;

        /// <summary>
        /// Seeds the registry with the two custom project object types and registers the creator
        /// for the CustomProjectObject name. BuildTypeInfo also gives that name to subclasses that
        /// have no persistent attribute.
        /// </summary>
        static PimTypeInfo()
        {
            _typeToTypeInfo = new Dictionary<Type, PimTypeInfo>();
            RegisterType(typeof(DRAVEVIO.Robotics.RobotStudio.CustomProjectObject));
            RegisterType(typeof(DRAVEVIO.Robotics.RobotStudio.DefaultCustomProjectObject));
            PimTypeManager.RegisterObjectCreator("CustomProjectObject", DRAVEVIO.Robotics.RobotStudio.CustomProjectObject.PimObjectCreate);
        }

        /// <summary>
        /// Needs to be called by subclasses that expect to be streamed to and from Pim
        /// </summary>
        /// <remarks>
        /// This method will be called internally by the Pim engine for .NET Types not
        /// declared as a PersistentStream. The client must manually call this method to register the
        /// type to enable Pim streaming.
        /// </remarks>
        /// <param name="type">The type to register</param>
        public static void RegisterType(Type type)
        {
            // Repeated registration does nothing. The entry is added only after the constructor
            // returns, so base types registered during BuildTypeInfo enter the dictionary before
            // this type.
            if (!_typeToTypeInfo.ContainsKey(type))
            {
                var entry = new PimTypeInfo(type);
                _typeToTypeInfo.Add(type, entry);
            }
        }

        /// <summary>
        /// Finds the type with this name, then prefers a type whose PimType points back to it. For
        /// example, if A has the name and lists E as ExternalType, the lookup returns E's info. It
        /// returns null when no type has the name.
        /// </summary>
        public static PimTypeInfo FromPersistentName(string name)
        {
            var info = _typeToTypeInfo.Values.FirstOrDefault(x => x.PersistentName == name);
            if (info == null)
                return info;
            var info2 = _typeToTypeInfo.Values.FirstOrDefault(x => x.PimType == info.Type);

            return info2 ?? info;
        }
        public static PimTypeInfo FromType(Type type)
        {
            PimTypeInfo info = null;
            _typeToTypeInfo.TryGetValue(type, out info);
            return info;
        }

        #endregion

        #region instance methods and properties

        private List<PimPropertyTypeInfo> _fields = new List<PimPropertyTypeInfo>();
        private Dictionary<string, PimPropertyTypeInfo> _nameToField = new Dictionary<string, PimPropertyTypeInfo>();

        private PimTypeInfo(Type type)
        {
            Type = type;
            StreamEnabled = true;

            BuildTypeInfo();
        }

        public PimPropertyTypeInfo GetFieldInfo(string persistentPropertyName)
        {
            PimPropertyTypeInfo pimField = null;
            _nameToField.TryGetValue(persistentPropertyName, out pimField);
            return pimField;
        }
        /// <summary>
        /// An inherited or declared persistent attribute supplies the name. Otherwise a stream
        /// attribute makes the type a streamed object with no fields. Otherwise a
        /// CustomProjectObject subclass takes that name.
        /// </summary>
        private void BuildTypeInfo()
        {
            var curType = Type;
            var curInfo = curType.GetTypeInfo();

            var attr = curInfo.GetCustomAttribute<PersistentAttribute>(true);
            if (attr != null)
            {
                PersistentName = attr.PersistentName;
                if(attr.ExternalType != null)
                {
                    PimTypeInfo.RegisterType(attr.ExternalType);
                    // The external type's info is created first so that its PimType can point at
                    // this type, which is the back link FromPersistentName relies on.
                    PimTypeInfo.FromType(attr.ExternalType).PimType = Type;
                }
            }
            else
            {
                var streamAttr = curInfo.GetCustomAttribute<PersistentStreamAttribute>(true);

                if (streamAttr != null)
                {
                    this.Class = TypeClass.StreamedObject;
                    this.StreamPriority = streamAttr.Priority;
                    // For example, StreamType "geo" with Extension ".bin" gives ".geo.bin". Stream
                    // types return here with no fields collected.
                    this.StreamSuffix = "." + streamAttr.StreamType + streamAttr.Extension;
                    return;
                }
                else
                {
                    // HACK: this dependency on CustomProjectObject from here is a bit ugly..
                    if (curInfo.IsSubclassOf(typeof(DRAVEVIO.Robotics.RobotStudio.CustomProjectObject)))
                    {
                        PersistentName = "CustomProjectObject";
                    }
                }

            }
            this.Class = TypeClass.Record;
            var types = new List<Type>();
            // Walks from this type up through its bases, stopping at a base whose namespace starts
            // with System or when there is no further base.
            while (curType != null)
            {
                // skip system classes
                if (curType.Namespace.StartsWith("System"))
                    break;

                types.Add(curType);

                // Each base gets its own cached info, built by the same walk from that base
                // upward.
                if (curType != this.Type)
                    PimTypeInfo.RegisterType(curType);

                // Meeting ProjectObject anywhere in the chain, the type itself included, marks the
                // type as a project object; otherwise it stays a Record.
                if (curType == typeof(DRAVEVIO.Robotics.RobotStudio.ProjectObject))
                {
                    this.Class = TypeClass.ProjectObject;
                }

                curType = curType.GetTypeInfo().BaseType;
            }
            // Base types come first, so Properties lists inherited fields before the fields
            // declared by subclasses.
            types.Reverse();

            foreach (var t in types)
            {
                // DeclaredFields covers only t's own fields, private ones included, so each field
                // in the hierarchy is visited exactly once.
                var fieldInfos = t.GetTypeInfo().DeclaredFields.Where((FieldInfo f) => !f.IsStatic);

                foreach (var fieldInfo in fieldInfos)
                {
                    var pAttr = fieldInfo.GetCustomAttribute<PersistentAttribute>(true);
                    if (pAttr != null)
                    {
                        var pField = new PimPropertyTypeInfo()
                        {
                            Field = fieldInfo,
                            PersistentPropertyName = pAttr.PersistentName,
                            Convert = pAttr.Convert,
                            Obsolete = pAttr.Obsolete,

                        };
                        // Dictionary.Add throws ArgumentException when this name or the old name
                        // is already used by a field anywhere in the hierarchy. The type is then
                        // left unregistered.
                        _nameToField.Add(pAttr.PersistentName, pField);
                        if (!string.IsNullOrEmpty(pAttr.OldName))
                        {
                            // The old name maps to the same field object, so data saved under
                            // either name reaches it. _fields still holds the field only once.
                            _nameToField.Add(pAttr.OldName, pField);
                        }
                        _fields.Add(pField);
                    }
                }

            }


        }

        public IEnumerable<PimPropertyTypeInfo> Properties
        {
            get
            {
                return _fields;
            }
        }

        /// <summary>
        /// Re-keys one lookup entry. It throws KeyNotFoundException for an unknown oldName and
        /// ArgumentException if newName is taken. The field object is shared, so Properties shows
        /// the new name too.
        /// </summary>
        public void UpdateFieldName(string oldName, string newName)
        {
            var field = _nameToField[oldName];
            field.PersistentPropertyName = newName;
            _nameToField.Remove(oldName);
            _nameToField.Add(newName, field);
        }

        #endregion
    }

    #endregion

    #region PimTypeManager
    public static class PimTypeManager
    {
        #region Statics
        private static Dictionary<string, PimObjectCreate> _mapObjectCreators = new Dictionary<string, PimObjectCreate>();

        internal static Action<int> OnThreadRegionBegin;
        internal static Action OnThreadRegionEnd;
        internal static Action OnThreadInit;
        internal static Action OnThreadShutdown;

        public static void RegisterAssembly(Assembly assem)
        {
            // Passes every type defined in the assembly to RegisterType, which skips types that
            // have neither attribute.
            foreach (var ti in assem.DefinedTypes)
            {
                RegisterType(ti);
            }
        }

        public static void RegisterType(Type t)
        {
            RegisterType(t.GetTypeInfo());
        }

        public static void RegisterType(TypeInfo ti)
        {
            // Only attributes declared directly on the type count here, unlike BuildTypeInfo,
            // which also accepts inherited ones.
            var attr = ti.GetCustomAttribute<PersistentAttribute>(false);
            if (attr != null)
            {
                PimTypeInfo.RegisterType(ti.AsType());

                // Type info is registered even when no creator can be built. A creator needs a
                // class deriving from ProjectObject with a declared constructor taking only a
                // PimDocument.
                if (!ti.IsClass)
                    return;
                if (!ti.IsSubclassOf(typeof(ProjectObject)))
                    return;

                var ctorInfo = ti.DeclaredConstructors.Where((ConstructorInfo ci) => ci.GetParameters().Length == 1 && ci.GetParameters()[0].ParameterType == typeof(PimDocument)).FirstOrDefault();

                if (ctorInfo == null)
                    return;

                // The element and namespace are ignored, and the object is built from the document
                // alone through the reflected constructor.
                PimObjectCreate factFunc = (PimDocument doc, System.Xml.Linq.XElement elem, System.Xml.Linq.XNamespace ns) => (ProjectObject)ctorInfo.Invoke(new object[] { doc });
                RegisterObjectCreator(attr.PersistentName, factFunc);

                if (!string.IsNullOrEmpty(attr.OldName))
                {
                    RegisterObjectCreator(attr.OldName, factFunc);
                }

            }
            else
            {
                var streamAttr = ti.GetCustomAttribute<PersistentStreamAttribute>(false);

                if (streamAttr != null)
                {
                    PimTypeInfo.RegisterType(ti.AsType());
                }
            }
        }

        public static void RegisterObjectCreator(string name, PimObjectCreate creator)
        {
            // Uses indexer assignment, so a later registration for the same name replaces the
            // earlier one.
            _mapObjectCreators[name] = creator; 
        }

        /// <summary>
        /// An unknown name is logged as an ArgumentException and yields null instead of throwing,
        /// so callers must handle null.
        /// </summary>
        internal static ProjectObject CreateObject(PimDocument doc, string name, System.Xml.Linq.XElement elem, System.Xml.Linq.XNamespace ns)
        {
            PimObjectCreate objCreator;
            if (_mapObjectCreators.TryGetValue(name, out objCreator))
            {
                return objCreator(doc,elem,ns);
            }
            else
            {
                DRAVEVIO.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(new ArgumentException(System.Reflection.MethodBase.GetCurrentMethod().Name + String.Format(": type '{0}' not registered", name)));
                return null;
            }
        }

        /// <summary>
        /// Enables or disables streaming of PersistentStream objects of a specified type.
        /// </summary>
        /// <param name="streamHandlerType">PersistentStream object type</param>
        /// <param name="enable">Set to true to enable streaming</param>
        /// <returns>Previous value</returns>
        public static bool EnableStreamType(Type streamHandlerType, bool enable)
        {
            // The type must already be registered, because FromType returns null for unknown types
            // and reading StreamEnabled then throws NullReferenceException.
            var info = PimTypeInfo.FromType(streamHandlerType);
            bool prev = info.StreamEnabled;

            info.StreamEnabled = enable;

            return prev;
        }

        /// <summary>
        /// Checks if streaming is enabled or disabled for a specified type.
        /// </summary>
        /// <param name="streamHandlerType">PersistentStream object type</param>
        /// <returns>True if streaming is enabled</returns>
        public static bool IsStreamTypeEnabled(Type streamHandlerType)
        {
            var info = PimTypeInfo.FromType(streamHandlerType);
            return info.StreamEnabled;
        }

        #endregion
    }
    #endregion
}
