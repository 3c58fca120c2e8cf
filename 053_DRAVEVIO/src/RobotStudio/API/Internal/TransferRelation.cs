/*
 * Keeps named transfer relations between two endpoints, each either a controller or a backup
 * folder, and stores each relation as its own XML file. TransferEndPointReference identifies an
 * endpoint by Id and by a Type of "RC", "VC" or "Backup". TransferRelation pairs a first endpoint
 * (written as Master) and a second (written as Slave) with case-insensitive excluded URLs and
 * per-URL comments. TransferRelationCollection loads every relation file in the Transfer folder
 * under local app data, saves new relations there, deletes files on removal and raises events.
 * TransferHelper checks whether endpoints are reachable, imports relations stored inside a newly
 * added virtual controller and refreshes display names.
 */
using DRAVEVIO.Robotics.RobotStudio.Controllers;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;

namespace RobotStudio.API.Internal
{
    public class TransferEndPointReference
    {
        /// <summary>
        /// Accepts either a controller reference or a backup directory path; any other object, and
        /// any path that RobServices does not recognise as a backup, throws ArgumentException.
        /// </summary>
        public TransferEndPointReference(object obj)
        {
            var ctrl = obj as ControllerObjectReference;
            var backup = obj as string;
            if (ctrl != null)
            {
                Id = ctrl.SystemIdString;
                // Every controller type other than RC is recorded as "VC".
                Type = ctrl.ControllerType == ControllerType.RC ? "RC" : "VC";
                DisplayName = ctrl.ToString();
            }
            else if (backup != null)
            {
                if (!RobServices.IsBackup(backup))
                    throw new ArgumentException("Path is not a backup");

                Id = backup;
                Type = "Backup";
                DisplayName = Path.GetFileName(backup);
            }
            else
            {
                throw new ArgumentException("obj");
            }
        }

        /// <summary>
        /// Used when loading from XML; DisplayName stays null until a name attribute or a connected
        /// controller supplies one.
        /// </summary>
        internal TransferEndPointReference(string id, string type)
        {
            Id = id;
            Type = type;
        }

        /// <summary>
        /// Id has a public setter because TransferHelper.ControllerAdded rebinds imported relations
        /// to the controller's id.
        /// </summary>
        public string Id { get; set; }
        public string Type { get; private set; }
        public string DisplayName { get; set; }
        
    }

    public class TransferRelation 
    {
        internal TransferRelationCollection Parent { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            // Notifies the owning collection and then saves. Save() throws
            // InvalidOperationException when the relation has no file yet, so renaming works only
            // after the relation has been loaded or added with saving.
            set
            {
                _name = value;
                if(Parent!=null)
                {
                    Parent.OnRelationChanged(this);
                }
                Save();
            }
        }

        /// <summary>
        /// Keyed by URL with the default case-sensitive comparer, unlike ExcludedUrls, which
        /// ignores case.
        /// </summary>
        private Dictionary<string, string> _comments = new Dictionary<string, string>();
        public TransferRelation(string name)
        {
            _name = name;
            ExcludedUrls = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        public TransferRelation(string name, TransferEndPointReference first, TransferEndPointReference second)
            : this(name)
        {
            FirstEndPoint = first;
            SecondEndPoint = second;
        }

        public TransferEndPointReference FirstEndPoint { get; private set; }
        public TransferEndPointReference SecondEndPoint { get; private set; }

        public HashSet<string> ExcludedUrls { get; private set; }

        /// <summary>
        /// A null or empty comment removes the entry instead of storing it.
        /// </summary>
        public void SetComment(string url, string comment)
        {
            if (string.IsNullOrEmpty(comment))
                _comments.Remove(url);
            else
                _comments[url] = comment;
        }

        /// <summary>
        /// Returns an empty string, never null, for a URL with no comment.
        /// </summary>
        public string GetComment(string url)
        {
            string s;
            if (_comments.TryGetValue(url, out s))
                return s;

            return string.Empty;
        }

        private string _path;
        /// <summary>
        /// Rewrites the file the relation already owns; see Save(string) for how the file is first
        /// created.
        /// </summary>
        public void Save()
        {
            Save(null);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Remembers the path so that later saves overwrite this same file.
        /// </summary>
        internal static TransferRelation Load(string path)
        {
            var rel = Load(XDocument.Load(path).Element("Relation"));
            rel._path = path;
            return rel;
        }

        internal string CfgPath { get { return _path; } }

        /// <summary>
        /// The file path is chosen only on the first save and then reused. The name is cleaned by
        /// FixFileName, falls back to "Relation" if blank, and gets "_1", "_2" and so on until it
        /// is unused. Example: for name "A" with A.xml and A_1.xml present, the file is A_2.xml.
        /// </summary>
        internal void Save(string dir)
        {
            if (_path == null)
            {
                if (dir == null)
                    throw new InvalidOperationException("Not saved");

                var name = FileServices.FixFileName(Name, "");
                if (string.IsNullOrWhiteSpace(name))
                    name = "Relation";

                _path = System.IO.Path.Combine(dir, name + ".xml");
                int i = 1;
                while (File.Exists(_path))
                {
                    _path = System.IO.Path.Combine(dir, name + "_" + (i++) + ".xml");
                }
            }

            // A null DisplayName yields a null attribute, which XElement skips, so the name
            // attribute is simply left out. Load reads this same layout back.
            var xDoc = new XDocument(new XElement("Relation",
                new XAttribute("name", Name),
                new XElement("Master",
                    new XAttribute("id", FirstEndPoint.Id),
                    new XAttribute("type", FirstEndPoint.Type),
                    FirstEndPoint.DisplayName != null ? new XAttribute("name", FirstEndPoint.DisplayName) : null),
                new XElement("Slave",
                    new XAttribute("id", SecondEndPoint.Id),
                    new XAttribute("type", SecondEndPoint.Type),
                    SecondEndPoint.DisplayName != null ? new XAttribute("name", SecondEndPoint.DisplayName) : null),
                new XElement("ExcludedUrls",
                    from url in ExcludedUrls 
                    select new XElement("ExcludedUrl",url)),
                new XElement("Comments",
                    from kvp in _comments 
                    select new XElement("Comment",
                        new XAttribute("url",kvp.Key),
                        kvp.Value))));

            xDoc.Save(_path);
        }

        /// <summary>
        /// The name attribute, Master and Slave with id and type, and an ExcludedUrls element must
        /// all be present; Comments is optional. A duplicate comment url makes ToDictionary throw.
        /// </summary>
        internal static TransferRelation Load(XElement relElem)
        {
            var r = new TransferRelation(relElem.Attribute("name").Value);
            var master = relElem.Element("Master");
            r.FirstEndPoint = new TransferEndPointReference(
                master.Attribute("id").Value,
                master.Attribute("type").Value);

            var dispNameAttr = master.Attribute("name");
            if (dispNameAttr != null)
                r.FirstEndPoint.DisplayName = dispNameAttr.Value;


            var slave = relElem.Element("Slave");
            r.SecondEndPoint = new TransferEndPointReference(
                slave.Attribute("id").Value,
                slave.Attribute("type").Value);

            dispNameAttr = slave.Attribute("name");
            if (dispNameAttr != null)
                r.SecondEndPoint.DisplayName = dispNameAttr.Value;


            var exElem = relElem.Element("ExcludedUrls").Elements("ExcludedUrl").Select(e=>e.Value);
            // Replaces the set built by the constructor, keeping case-insensitive matching.
            r.ExcludedUrls = new HashSet<string>(exElem, StringComparer.OrdinalIgnoreCase);

            var commElem = relElem.Element("Comments");
            if(commElem!=null)
            {
                r._comments = commElem.
                    Elements("Comment").
                    ToDictionary(e => e.Attribute("url").Value, e => e.Value);
            }

            return r;
        }
    }

    public static class TransferHelper
    {
        /// <summary>
        /// Controller endpoints count as available when registered with the controller manager, and
        /// backups when their directory exists; an unknown type throws ArgumentException.
        /// </summary>
        public static bool IsAvailable(TransferEndPointReference endPoint)
        {
            switch(endPoint.Type)
            {
                case "VC":
                case "RC":
                    return ControllerManager.ControllerReferences[endPoint.Id] != null;

                case "Backup":
                    return Directory.Exists(endPoint.Id);

                default:
                    throw new ArgumentException("type");
            }
        }

        /// <summary>
        /// Only RC endpoints are brought online, by adding the controller; any failure is
        /// swallowed, so callers must check IsAvailable again. VC and Backup endpoints that are
        /// unavailable throw NotSupportedException.
        /// </summary>
        public static async Task EnsureAvailable(TransferEndPointReference endPoint)
        {
            if (IsAvailable(endPoint))
                return;

            switch (endPoint.Type)
            {
                case "RC":
                    try
                    {
                        await ControllerManager.ControllerReferences.Add(endPoint.Id);
                    }
                    catch
                    { }
                    break;

                case "VC":
                    throw new NotSupportedException();

                case "Backup":
                    throw new NotSupportedException();

                default:
                    throw new ArgumentException("type");
            }
        }

        /// <summary>
        /// Runs when a controller is added. For a virtual controller, relations found in
        /// INTERNAL/rsrelations.xml under its system path are imported with their first endpoint
        /// rebound to this controller. Each import is saved through the collection, and the file is
        /// then deleted so the import happens only once. Afterwards, display names of matching
        /// endpoints are refreshed and change events are raised.
        /// </summary>
        internal static void ControllerAdded(ControllerObjectReference ctrl)
        {
            var conn = ctrl.RobControllerConnection;

            if ( conn != null &&  conn.ControllerInfo.Type == RobotStudio.Services.RobApi.RobCtrlType.VC)
            {
                var cfgPath = Path.Combine(conn.ControllerInfo.VCSystemPath, "INTERNAL", "rsrelations.xml");

                if (File.Exists(cfgPath))
                {
                    foreach (var relElem in XDocument.Load(cfgPath).Root.Elements("Relation"))
                    {
                        var rel = TransferRelation.Load(relElem);
                        rel.FirstEndPoint.Id = ctrl.SystemIdString;
                        ControllerManager.Relations.Add(rel);
                    }
                    File.Delete(cfgPath);
                }
            }

            // Updates both endpoints separately, because a relation may point at this controller
            // on either side.
            foreach (var rel in ControllerManager.Relations)
            {
                if (rel.FirstEndPoint.Id == ctrl.SystemIdString)
                    rel.FirstEndPoint.DisplayName = ctrl.ToString();
                if (rel.SecondEndPoint.Id == ctrl.SystemIdString)
                    rel.SecondEndPoint.DisplayName = ctrl.ToString();
            }

            ControllerConnectionStateChanged(ctrl);
        }

        /// <summary>
        /// Raises RelationChanged for each relation that ctrl reports, so listeners can refresh
        /// availability.
        /// </summary>
        public static void ControllerConnectionStateChanged(ControllerObjectReference ctrl)
        {
            foreach (var rel in ctrl.GetRelations())
            {
                ControllerManager.Relations.OnRelationChanged(rel);
            }
        }
    }

    public class TransferRelationCollection : ICollection<TransferRelation>
    {
        string _cfgDir;

        System.Collections.ObjectModel.Collection<TransferRelation> _coll = new System.Collections.ObjectModel.Collection<TransferRelation>();

        /// <summary>
        /// Loads every *.xml file in the Transfer folder without re-saving it; a file that fails to
        /// load is logged and skipped. If the folder is missing, it is created empty.
        /// </summary>
        internal TransferRelationCollection()
        {
            _cfgDir = Path.Combine(ApiConfiguration.LocalAppDataDirectory, "Transfer");
            if (Directory.Exists(_cfgDir))
            {
                foreach (var path in Directory.GetFiles(_cfgDir, "*.xml"))
                {
                    try
                    {
                        var rel = TransferRelation.Load(path);
                        Add(rel, false);
                    }
                    catch(Exception ex)
                    {
                        ApplicationLogger.LogException(ex);
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(_cfgDir);
            }
        }

        public void Add(TransferRelation item)
        {
            Add(item, true);
        }

        /// <summary>
        /// Parent is set first so that later renames notify this collection. Duplicates are not
        /// checked, and a failed save is logged while the item is still added and RelationAdded
        /// still fires.
        /// </summary>
        public void Add(TransferRelation item, bool saveConfig)
        { 
            item.Parent = this;
            _coll.Add(item);

            if (saveConfig)
            {
                try
                {
                    item.Save(_cfgDir);
                }
                catch (Exception ex)
                {
                    ApplicationLogger.LogException(ex);
                }
            }

            if (RelationAdded != null)
                RelationAdded(item);
        }

        public bool Remove(TransferRelation item)
        {
            return Remove(item, true);
        }

        /// <summary>
        /// RelationRemoved fires before the file is deleted, and only when the item was actually in
        /// the collection; a failed delete is logged.
        /// </summary>
        public bool Remove(TransferRelation item, bool deleteConfig)
        {
            bool removed = _coll.Remove(item);
            if (removed)
            {
                item.Parent = null;


                if (RelationRemoved != null)
                    RelationRemoved(item);

                if (deleteConfig)
                {
                    try
                    {
                        File.Delete(item.CfgPath);
                    }
                    catch (Exception ex)
                    {
                        ApplicationLogger.LogException(ex);
                    }
                }
            }

            return removed;
        }

        public void Clear()
        {
            // Removes from a copy of the list, because Remove changes _coll. Every relation's file
            // is deleted as well.
            _coll.ToList().ForEach(r => Remove(r));
        }

        public bool Contains(TransferRelation item)
        {
            return _coll.Contains(item);
        }

        public void CopyTo(TransferRelation[] array, int arrayIndex)
        {
            _coll.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _coll.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<TransferRelation> GetEnumerator()
        {
            return _coll.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _coll.GetEnumerator();
        }

        public event Action<TransferRelation> RelationAdded;
        public event Action<TransferRelation> RelationRemoved;
        public event Action<TransferRelation> RelationChanged;

        internal void OnRelationChanged(TransferRelation relation)
        {
            if (RelationChanged != null)
                RelationChanged(relation);
        }
    }
}
