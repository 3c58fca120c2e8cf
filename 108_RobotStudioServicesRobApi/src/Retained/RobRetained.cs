/*
 * Keeps per-connection caches of controller data. RobRapidTexts reads a registry of text files,
 * loads a file the first time one of its resource ids is asked for, and caches every text from
 * that file. RobRetained holds lazily built views of one connection and rebuilds most of them on
 * connect or user change. It also caches configuration domains, types and type-name lists as
 * tasks; the first domain load subscribes to configuration changes, which clear those caches and
 * raise CfgChanged. RobRetainedCfgDomain downloads, parses and joins a domain's type metadata,
 * normal data and internal data into types, attributes and instances.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Retained
{
	public class RobRapidTexts
	{
		/// <summary>
		/// Supplies the connection, the internal file access check and the file loading used by
		/// Load and LoadTextFile.
		/// </summary>
		private RobLocalizedTexts _parent;

		/// <summary>
		/// Keyed by the "{{resource:name}}" form built in GetResourceId; a null value records a
		/// lookup that failed while connected.
		/// </summary>
		private ConcurrentDictionary<string, string> _texts = new ConcurrentDictionary<string, string>();

		/// <summary>
		/// Registry entries; each entry's LoadingTask ensures its file is parsed into _texts once.
		/// </summary>
		private List<RapidTextFile> _textFiles = new List<RapidTextFile>();

		internal static async Task<RobRapidTexts> Load(RobLocalizedTexts parent)
		{
			RobRapidTexts rapidTexts = new RobRapidTexts
			{
				_parent = parent
			};
			// Without internal file access the registry stays empty, so GetText finds no entry and
			// yields null for every id.
			if (!(await parent.CheckInternalFileAccess().ConfigureAwait(continueOnCapturedContext: false)))
			{
				return rapidTexts;
			}
			string registryPath = "(INTERNAL$)/rapid_text_registry.xml";
			if (await parent.Connection.InternalFileTransfer.FileExists(registryPath).ConfigureAwait(continueOnCapturedContext: false))
			{
				string regFile = await parent.GetText(registryPath).ConfigureAwait(continueOnCapturedContext: false);
				XDocument xDoc = XDocument.Parse(regFile);
				XNamespace ns = "urn:dravevio-robotics-registry-rapid-text";
				// Every entry needs all five attributes: a missing one makes .Value throw
				// NullReferenceException, and non-numeric min or max makes int.Parse throw,
				// failing the whole Load.
				foreach (XElement entry in xDoc.Descendants(ns + "entry"))
				{
					RapidTextFile textFile = new RapidTextFile
					{
						Resource = entry.Attribute("resource").Value,
						MinNumber = int.Parse(entry.Attribute("min").Value),
						MaxNumber = int.Parse(entry.Attribute("max").Value),
						PrePath = entry.Attribute("prepath").Value,
						PostPath = entry.Attribute("postpath").Value
					};
					rapidTexts._textFiles.Add(textFile);
				}
			}
			return rapidTexts;
		}

		public async Task<string> GetText(string resourceId)
		{
			if (!_texts.TryGetValue(resourceId, out var txt))
			{
				// Example: "{{Sys:12}}" loses all outer braces, giving "Sys:12", then resource
				// "Sys" and index 12; an id without a colon throws IndexOutOfRangeException on
				// split[1].
				string[] split = resourceId.Trim("{}".ToCharArray()).Split(":".ToCharArray());
				string resource = split[0];
				int index = int.Parse(split[1]);
				// && binds tighter than ||, so an entry whose Resource equals the name matches at
				// any index. An entry with empty Resource matches when its PostPath file name
				// without extension equals the name and the index is within MinNumber..MaxNumber,
				// or both are 0. Example: PostPath "/lang/Sys.xml", range 1..100 matches
				// "{{Sys:12}}".
				RapidTextFile textFile = _textFiles.FirstOrDefault((RapidTextFile t) => resource == t.Resource || (string.IsNullOrEmpty(t.Resource) && resource == Path.GetFileNameWithoutExtension(t.PostPath.Trim('/')) && ((index >= t.MinNumber && index <= t.MaxNumber) || (t.MinNumber == 0 && t.MaxNumber == 0))));
				if (textFile != null)
				{
					// The first caller starts the load and later callers await the same task, so a
					// file is fetched once per entry.
					if (textFile.LoadingTask == null)
					{
						textFile.LoadingTask = LoadTextFile(textFile, resource);
					}
					await textFile.LoadingTask.ConfigureAwait(continueOnCapturedContext: false);
				}
				// Still missing after loading means the file or its name entry was absent; null is
				// cached only while connected, so a miss during a disconnect is retried on a later
				// call.
				if (!_texts.TryGetValue(resourceId, out txt))
				{
					txt = null;
					if (_parent.Connection.IsConnected)
					{
						_texts[resourceId] = txt;
					}
				}
			}
			return txt;
		}

		private async Task LoadTextFile(RapidTextFile textFile, string resource)
		{
			// appendLanguage asks LoadFile for the language-specific file; a null result adds
			// nothing, and GetText then takes its null path.
			string txtFile = await _parent.LoadFile(textFile.PrePath, textFile.PostPath, appendLanguage: true, throwIfNotConnected: false).ConfigureAwait(continueOnCapturedContext: false);
			if (txtFile == null)
			{
				return;
			}
			XDocument xDoc = XDocument.Parse(txtFile);
			foreach (XElement tag in xDoc.Descendants("Text"))
			{
				string name = tag.Attribute("Name").Value;
				string value = GetValue(tag.Element("Value"));
				// Built with the same format GetText looks up, so a Text element's Name must be
				// the numeric part callers pass after the colon.
				string resourceId = GetResourceId(resource, name);
				_texts[resourceId] = value;
			}
		}

		private static string GetResourceId(string resource, string name)
		{
			return "{{" + resource + ":" + name + "}}";
		}

		/// <summary>
		/// Joins all descendant text nodes and drops markup, trimming CR and LF at each node's
		/// ends. Example: "\r\nHello &lt;b&gt;World&lt;/b&gt;\r\n" gives "Hello World". A missing
		/// Value element gives null.
		/// </summary>
		private static string GetValue(XElement elem)
		{
			if (elem == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			GetValue(elem, sb);
			return sb.ToString();
		}

		private static void GetValue(XNode node, StringBuilder sb)
		{
			if (node is XText x)
			{
				sb.Append(x.Value.Trim("\r\n".ToCharArray()));
				return;
			}
			if (node is XElement e)
			{
				foreach (XNode item in e.Nodes())
				{
					GetValue(item, sb);
				}
			}
		}
	}
	public sealed class RobRetained : IDisposable
	{
		private RobControllerConnection _conn;

		private Lazy<RobRetainedState> _state;

		private Lazy<RobRetainedMotion> _motion;

		private Lazy<Task<RobRetainedIOConfiguration>> _ioCfg;

		private Lazy<Task<RobRetainedIOState>> _ioState;

		/// <summary>
		/// Domain tasks use the default case-sensitive comparer, while the type and type-name
		/// caches below ignore case.
		/// </summary>
		private Dictionary<string, Task<RobRetainedCfgDomain>> _cfgDomains;

		private Dictionary<string, Task<RobRetainedCfgType>> _cfgDomainTypes;

		private Dictionary<string, Task<string[]>> _cfgDomainTypeNames;

		private Lazy<Task<RobRetainedEnvironmentVars>> _env;

		private Lazy<Task<RobRetainedControllerInfo>> _info;

		private Lazy<RobLocalizedTexts> _localizedTexts;

		private Lazy<RobRetainedRapid> _rapid;

		private Lazy<Task<string[]>> _cfgDomainNames;

		private Lazy<Task<RobRetainedEventLog>> _elog;

		/// <summary>
		/// Stays false until the first LoggedInUserChanged event, so that first event never
		/// triggers a rebuild.
		/// </summary>
		private bool _userChanged;

		private object _lock = new object();

		/// <summary>
		/// uint.MaxValue means no configuration-change subscription exists yet; GetCfgDomain sets
		/// it and TryUnsubscribe checks it.
		/// </summary>
		private uint _cfgChangeCookie = uint.MaxValue;

		public RobRetainedState State => _state.Value;

		public Task<string[]> CfgDomainNames => _cfgDomainNames.Value;

		public Task<RobRetainedIOConfiguration> IOConfiguration => _ioCfg.Value;

		public Task<RobRetainedIOState> IOState => _ioState.Value;

		public Task<RobRetainedEnvironmentVars> EnvironmentVars => _env.Value;

		public Task<RobRetainedControllerInfo> ControllerInfo => _info.Value;

		public RobLocalizedTexts LocalizedTexts => _localizedTexts.Value;

		public RobRetainedMotion Motion => _motion.Value;

		public RobRetainedRapid Rapid => _rapid.Value;

		public Task<RobRetainedEventLog> EventLog => _elog.Value;

		public event Action<RobControllerConnection> CfgChanged;

		/// <summary>
		/// Calling OnConnected here makes every property non-null before any connection event
		/// arrives.
		/// </summary>
		internal RobRetained(RobControllerConnection conn)
		{
			_conn = conn;
			_conn.ConnectionStateChangedInternal += _conn_ConnectionStateChanged;
			_conn.LoggedInUserChanged += _conn_LoggedInUserChanged;
			OnConnected();
		}

		/// <summary>
		/// The first notification only sets _userChanged; later ones rebuild the caches when
		/// connected with a non-empty user.
		/// </summary>
		private void _conn_LoggedInUserChanged(object sender, EventArgs e)
		{
			if (_conn.IsConnected && _userChanged && !string.IsNullOrEmpty(_conn.LoggedInUser))
			{
				OnConnected();
			}
			_userChanged = true;
		}

		private void _conn_ConnectionStateChanged(object sender, EventArgs e)
		{
			if (_conn.IsConnected && !string.IsNullOrEmpty(_conn.LoggedInUser))
			{
				OnConnected();
			}
		}

		/// <summary>
		/// Unsubscribing is started but not awaited, since TryUnsubscribe is async void.
		/// </summary>
		public void Dispose()
		{
			TryUnsubscribe();
			_conn.ConnectionStateChangedInternal -= _conn_ConnectionStateChanged;
			_conn.LoggedInUserChanged -= _conn_LoggedInUserChanged;
			this.CfgChanged = null;
		}

		/// <summary>
		/// Failures go to RobHostServices instead of escaping, because nothing awaits an async void
		/// method.
		/// </summary>
		private async void TryUnsubscribe()
		{
			try
			{
				if (_cfgChangeCookie != uint.MaxValue)
				{
					await _conn.TryUnsubscribe(_cfgChangeCookie);
				}
			}
			catch (Exception ex)
			{
				RobHostServices.OnInternalException(ex, false);
			}
		}

		/// <summary>
		/// _state and _elog are built once and kept across reconnects; every other Lazy and cache
		/// is replaced, so tasks and objects taken earlier keep their old data. Only IO state and
		/// Rapid views that were actually created are disposed first.
		/// </summary>
		internal void OnConnected()
		{
			lock (_lock)
			{
				if (_state == null)
				{
					_state = new Lazy<RobRetainedState>(() => new RobRetainedState(_conn));
					_elog = new Lazy<Task<RobRetainedEventLog>>(() => RobRetainedEventLog.Create(_conn));
				}
				_cfgDomains = new Dictionary<string, Task<RobRetainedCfgDomain>>();
				_cfgDomainTypes = new Dictionary<string, Task<RobRetainedCfgType>>(StringComparer.OrdinalIgnoreCase);
				_cfgDomainTypeNames = new Dictionary<string, Task<string[]>>(StringComparer.OrdinalIgnoreCase);
				_ioCfg = new Lazy<Task<RobRetainedIOConfiguration>>(() => RobRetainedIOConfiguration.Load(_conn));
				if (_ioState != null && _ioState.IsValueCreated)
				{
					DisposeIoStateAsync(_ioState.Value);
				}
				_ioState = new Lazy<Task<RobRetainedIOState>>(() => RobRetainedIOState.Create(_conn));
				_env = new Lazy<Task<RobRetainedEnvironmentVars>>(() => RobRetainedEnvironmentVars.Create(_conn));
				_info = new Lazy<Task<RobRetainedControllerInfo>>(() => RobRetainedControllerInfo.Create(_conn));
				_localizedTexts = new Lazy<RobLocalizedTexts>(() => new RobLocalizedTexts(_conn));
				_motion = new Lazy<RobRetainedMotion>(() => new RobRetainedMotion(_conn));
				if (_rapid != null && _rapid.IsValueCreated)
				{
					_rapid.Value.Dispose();
				}
				_rapid = new Lazy<RobRetainedRapid>(() => new RobRetainedRapid(_conn));
				_cfgDomainNames = new Lazy<Task<string[]>>(() => GetCfgDomainNames());
			}
		}

		/// <summary>
		/// Awaits the old task before disposing its result; any failure is swallowed because that
		/// state is being discarded.
		/// </summary>
		private async void DisposeIoStateAsync(Task<RobRetainedIOState> ioStateTask)
		{
			try
			{
				(await ioStateTask).Dispose();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Any failure becomes an empty array, which the Lazy keeps until the next reconnect or
		/// configuration change.
		/// </summary>
		private async Task<string[]> GetCfgDomainNames()
		{
			try
			{
				return await _conn.Configuration.GetConfigDomainNames();
			}
			catch
			{
				return Array.Empty<string>();
			}
		}

		/// <summary>
		/// Returns the cached task so concurrent callers share one download; a faulted task stays
		/// cached until OnConnected or OnCfgChange replaces the dictionary. The first call blocks
		/// inside the lock on the subscription's Result.
		/// </summary>
		private Task<RobRetainedCfgDomain> GetCfgDomain(string cfgDomain)
		{
			lock (_lock)
			{
				if (!_cfgDomains.TryGetValue(cfgDomain, out var cfgDomainTask))
				{
					if (_cfgChangeCookie == uint.MaxValue)
					{
						_cfgChangeCookie = _conn.Configuration.SubscribeOnChange(OnCfgChange).Result;
					}
					cfgDomainTask = RobRetainedCfgDomain.Create(_conn, cfgDomain);
					_cfgDomains.Add(cfgDomain, cfgDomainTask);
				}
				return cfgDomainTask;
			}
		}

		/// <summary>
		/// Example key: domain "MOC", type "ARM" gives "MOC/ARM", compared ignoring case.
		/// </summary>
		public Task<RobRetainedCfgType> GetCfgType(string domain, string type)
		{
			string key = domain + "/" + type;
			lock (_lock)
			{
				if (!_cfgDomainTypes.TryGetValue(key, out var cfgTypeTask))
				{
					cfgTypeTask = CreateCfgType(domain, type);
					_cfgDomainTypes.Add(key, cfgTypeTask);
				}
				return cfgTypeTask;
			}
		}

		private async Task<RobRetainedCfgType> CreateCfgType(string domain, string type)
		{
			// Yields null when the domain task yields null or the type name is not in the domain.
			return (await GetCfgDomain(domain).ConfigureAwait(continueOnCapturedContext: false))?.GetCfgType(type);
		}

		public Task<string[]> GetCfgTypeNames(string cfgDomain)
		{
			lock (_lock)
			{
				if (!_cfgDomainTypeNames.TryGetValue(cfgDomain, out var resultTask))
				{
					resultTask = _conn.Configuration.GetConfigDomainTypeNames(cfgDomain);
					_cfgDomainTypeNames.Add(cfgDomain, resultTask);
				}
				return resultTask;
			}
		}

		/// <summary>
		/// Assigns new caches instead of clearing the old ones, so tasks already handed out still
		/// complete on their old dictionaries; CfgChanged is raised only while connected.
		/// </summary>
		private void OnCfgChange(RobControllerConnection conn)
		{
			_cfgDomainNames = new Lazy<Task<string[]>>(() => GetCfgDomainNames());
			_cfgDomains = new Dictionary<string, Task<RobRetainedCfgDomain>>();
			_cfgDomainTypes = new Dictionary<string, Task<RobRetainedCfgType>>(StringComparer.OrdinalIgnoreCase);
			_cfgDomainTypeNames = new Dictionary<string, Task<string[]>>(StringComparer.OrdinalIgnoreCase);
			if (_conn?.IsConnected ?? false)
			{
				this.CfgChanged?.Invoke(_conn);
			}
		}
	}
	internal class RobRetainedCfgDomain
	{
		private readonly RobControllerConnection _conn;

		private readonly string _domain;

		private readonly RobRetainedCfgTypeCollection _typeColl;

		/// <summary>
		/// The same dictionary backs _typeColl, so types InsertData adds for derived names are
		/// visible through GetCfgType and FixupBools.
		/// </summary>
		private readonly Dictionary<string, RobRetainedCfgType> _types = new Dictionary<string, RobRetainedCfgType>(StringComparer.OrdinalIgnoreCase);

		public string Name => _domain;

		internal RobRetainedCfgDomain(RobControllerConnection conn, string cfgDomain, List<CfgParsedType> types, List<CfgParsedType> data, List<CfgParsedType> internalData)
		{
			_conn = conn;
			_domain = cfgDomain;
			_typeColl = new RobRetainedCfgTypeCollection(_types);
			// Each instance of a metadata type describes one attribute, keyed by its "name" value;
			// a repeated attribute name overwrites, while a repeated type name makes _types.Add
			// throw.
			foreach (CfgParsedType type in types)
			{
				RobRetainedCfgType retainedType = new RobRetainedCfgType
				{
					Name = type.Name
				};
				_types.Add(retainedType.Name, retainedType);
				foreach (CfgParsedInstance attrib in type.Instances)
				{
					string name = attrib.Data["name"];
					retainedType.Attributes[name] = new RobRetainedCfgAttribute(attrib.Data);
				}
			}
			InsertData(data, readOnly: false);
			if (internalData != null)
			{
				InsertData(internalData, readOnly: true);
			}
		}

		/// <summary>
		/// A data type unknown to the metadata but carrying TypeName is created by copying its base
		/// type's attribute objects, which are shared rather than cloned; a missing base throws
		/// KeyNotFoundException. A type with neither is traced and skipped.
		/// </summary>
		private void InsertData(List<CfgParsedType> data, bool readOnly)
		{
			foreach (CfgParsedType type in data)
			{
				_types.TryGetValue(type.Name, out var retType);
				if (retType == null && type.TypeName != null)
				{
					RobRetainedCfgType baseType = _types[type.TypeName];
					retType = new RobRetainedCfgType
					{
						Name = type.Name
					};
					foreach (RobRetainedCfgAttribute att in baseType.Attributes)
					{
						retType.Attributes[att.Name] = att;
					}
					_types[type.Name] = retType;
				}
				else if (retType == null)
				{
					Trace.WriteLine(string.Format("Unable to determine cfg instances type metadata for {0}", type.Name));
					continue;
				}
				foreach (CfgParsedInstance inst in type.Instances)
				{
					// Iterating a copy allows writing back into inst.Data, which would otherwise
					// throw during enumeration; a key with a null value is stored as "TRUE".
					KeyValuePair<string, string>[] snapshot = inst.Data.ToArray();
					for (int i = 0; i < snapshot.Length; i++)
					{
						KeyValuePair<string, string> kvp = snapshot[i];
						if (kvp.Value == null)
						{
							inst.Data[kvp.Key] = "TRUE";
						}
					}
					RobRetainedCfgInstance retInst = new RobRetainedCfgInstance(retType, inst, readOnly);
					retType.Instances.Add(retInst);
				}
			}
		}

		internal RobRetainedCfgType GetCfgType(string cfgTypeName)
		{
			return _typeColl[cfgTypeName];
		}

		/// <summary>
		/// Runs on a worker thread and blocks on each download, holding BlockRestart's disposable
		/// across all three reads and the parsing. The type metadata is read as text; normal and
		/// internal data arrive as bytes decoded by Unpack.DecodeCfg.
		/// </summary>
		internal static Task<RobRetainedCfgDomain> Create(RobControllerConnection conn, string cfgDomain)
		{
			return Task.Factory.StartNew(() =>
			{
				using (conn.BlockRestart())
				{
					string dataAsText = CfgLoadHelper.GetConfigDomain(conn.Configuration, cfgDomain, RobCfgSaveMode.Types).Result;
					byte[] data = CfgLoadHelper.GetConfigDomainBytes(conn.Configuration, cfgDomain, RobCfgSaveMode.NormalEx).Result;
					byte[] internalData = CfgLoadHelper.GetConfigDomainBytes(conn.Configuration, cfgDomain, RobCfgSaveMode.Internals).Result;
					List<CfgParsedType> parserTypes = new CfgParser(dataAsText, true).Parse().Types;
					List<CfgParsedType> parserData = new CfgParser(Unpack.DecodeCfg(data)).Parse().Types;
					List<CfgParsedType> internalParserData = new CfgParser(Unpack.DecodeCfg(internalData)).Parse().Types;
					RobRetainedCfgDomain retainedDomain = new RobRetainedCfgDomain(conn, cfgDomain, parserTypes, parserData, internalParserData);
					retainedDomain.FixupBools();
					return retainedDomain;
				}
			});
		}

		/// <summary>
		/// For boolean attributes whose default is "TRUE" or "1", reads each instance's value from
		/// the controller and stores it.
		/// </summary>
		private void FixupBools()
		{
			foreach (RobRetainedCfgType type in _typeColl)
			{
				foreach (RobRetainedCfgAttribute attr in type.Attributes)
				{
					if ((attr.Type != RobCliType.CLI_BOOL && attr.Type != RobCliType.CLI_C99_BOOL) || (!(attr.Default == "TRUE") && !(attr.Default == "1")))
					{
						continue;
					}
					foreach (RobRetainedCfgInstance inst in type.Instances)
					{
						try
						{
							string value = _conn.Configuration.GetAttributeValue(_domain, type.Name, inst.Name, attr.Name).Result;
							inst.InternalSetValue(attr.Name, value);
						}
						catch (Exception e)
						{
							// Unwraps the AggregateException that Result throws; not-connected or
							// timeout ends the whole fixup, and other errors are reported while
							// the loop continues.
							RobApiException rae = ((e as AggregateException)?.Flatten()?.InnerException ?? e) as RobApiException;
							if (rae?.RobHResult == RobHResult.ROB_E_NOTCONNECTED || rae?.RobHResult == RobHResult.ROB_E_TIMEOUT)
							{
								return;
							}
							RobHostServices.OnInternalException(e, true);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// The list keeps insertion order and every instance; the name map ignores case, keeps the last
	/// instance per name, and skips null names.
	/// </summary>
	public class RobRetainedCfgInstanceCollection : IReadOnlyCollection<RobRetainedCfgInstance>, IEnumerable<RobRetainedCfgInstance>, IEnumerable
	{
		private readonly List<RobRetainedCfgInstance> _instances = new List<RobRetainedCfgInstance>();

		private readonly Dictionary<string, RobRetainedCfgInstance> _instanceDict = new Dictionary<string, RobRetainedCfgInstance>(StringComparer.OrdinalIgnoreCase);

		public RobRetainedCfgInstance this[string instanceName]
		{
			get
			{
				RobRetainedCfgInstance value = null;
				_instanceDict.TryGetValue(instanceName, out value);
				return value;
			}
		}

		/// <summary>
		/// Linear search; null when no instance has that id.
		/// </summary>
		public RobRetainedCfgInstance this[ulong instanceId] => _instances.FirstOrDefault((RobRetainedCfgInstance i) => i.InstanceId == instanceId);

		public int Count => _instances.Count;

		internal RobRetainedCfgInstanceCollection()
		{
		}

		internal void Add(RobRetainedCfgInstance inst)
		{
			_instances.Add(inst);
			string name = inst.Name;
			if (name != null)
			{
				_instanceDict[name] = inst;
			}
		}

		public IEnumerator<RobRetainedCfgInstance> GetEnumerator()
		{
			return _instances.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _instances.GetEnumerator();
		}
	}
	/// <summary>
	/// A view over the domain's live dictionary, not a copy; unknown names give null instead of
	/// throwing.
	/// </summary>
	internal class RobRetainedCfgTypeCollection : IReadOnlyCollection<RobRetainedCfgType>, IEnumerable<RobRetainedCfgType>, IEnumerable
	{
		private readonly Dictionary<string, RobRetainedCfgType> _dict;

		public RobRetainedCfgType this[string typeName]
		{
			get
			{
				RobRetainedCfgType value = null;
				_dict.TryGetValue(typeName, out value);
				return value;
			}
		}

		public int Count => _dict.Count;

		internal RobRetainedCfgTypeCollection(Dictionary<string, RobRetainedCfgType> dict)
		{
			_dict = dict;
		}

		public IEnumerator<RobRetainedCfgType> GetEnumerator()
		{
			return _dict.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _dict.Values.GetEnumerator();
		}
	}
	/// <summary>
	/// Lookups ignore case and return null for unknown names; the internal setter overwrites an
	/// existing entry.
	/// </summary>
	public class RobRetainedCfgAttributeCollection : IReadOnlyCollection<RobRetainedCfgAttribute>, IEnumerable<RobRetainedCfgAttribute>, IEnumerable
	{
		private Dictionary<string, RobRetainedCfgAttribute> _dict = new Dictionary<string, RobRetainedCfgAttribute>(StringComparer.OrdinalIgnoreCase);

		public RobRetainedCfgAttribute this[string attribName]
		{
			get
			{
				RobRetainedCfgAttribute value = null;
				_dict.TryGetValue(attribName, out value);
				return value;
			}
			internal set
			{
				_dict[attribName] = value;
			}
		}

		public int Count => _dict.Count;

		internal RobRetainedCfgAttributeCollection()
		{
		}

		public IEnumerator<RobRetainedCfgAttribute> GetEnumerator()
		{
			return _dict.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _dict.Values.GetEnumerator();
		}
	}
	[DebuggerDisplay("InstCount = {Instances.Count}", Name = "{Name}")]
	public class RobRetainedCfgType
	{
		public string Name { get; internal set; }

		public RobRetainedCfgInstanceCollection Instances { get; private set; }

		public RobRetainedCfgAttributeCollection Attributes { get; private set; }

		internal RobRetainedCfgType()
		{
			Instances = new RobRetainedCfgInstanceCollection();
			Attributes = new RobRetainedCfgAttributeCollection();
		}

		public override string ToString()
		{
			return Name;
		}
	}
	/// <summary>
	/// When built from an API attribute every property delegates to it; otherwise each reads a
	/// parsed key: "name", "type", "number", "man", "init", "mini" or "maxi".
	/// </summary>
	public class RobRetainedCfgAttribute
	{
		private Dictionary<string, string> _values;

		private RobCfgAttribute _robCfgAttributeRWS;

		public string Name
		{
			get
			{
				if (_robCfgAttributeRWS != null)
				{
					return _robCfgAttributeRWS.Name;
				}
				_values.TryGetValue("name", out var value);
				return value;
			}
		}

		public RobCliType Type
		{
			get
			{
				if (_robCfgAttributeRWS != null)
				{
					return (RobCliType)_robCfgAttributeRWS.Type;
				}
				if (!_values.TryGetValue("type", out var strType))
				{
					return RobCliType.Unknown;
				}
				// NumberStyles.None accepts plain digits only: "3" gives type 3, while "-1" or "
				// 3" give Unknown.
				if (int.TryParse(strType, NumberStyles.None, CultureInfo.InvariantCulture, out var res))
				{
					return (RobCliType)res;
				}
				return RobCliType.Unknown;
			}
		}

		public int Number
		{
			get
			{
				if (_robCfgAttributeRWS != null)
				{
					return _robCfgAttributeRWS.Number;
				}
				if (!_values.TryGetValue("number", out var strNum))
				{
					return 0;
				}
				// Unlike Type, parses with the current culture and throws FormatException on a
				// non-numeric value.
				return int.Parse(strNum);
			}
		}

		public bool Mandatory
		{
			get
			{
				if (_robCfgAttributeRWS != null)
				{
					return _robCfgAttributeRWS.Mandatory;
				}
				// A present "man" key with an empty value counts as true; "true" or "false" parse,
				// and any other text throws FormatException.
				if (_values.TryGetValue("man", out var value))
				{
					if (!string.IsNullOrEmpty(value))
					{
						return bool.Parse(value);
					}
					return true;
				}
				return false;
			}
		}

		public string Default
		{
			get
			{
				if (_robCfgAttributeRWS != null)
				{
					return _robCfgAttributeRWS.Default;
				}
				_values.TryGetValue("init", out var value);
				return value;
			}
		}

		public string Minimum
		{
			get
			{
				if (_robCfgAttributeRWS != null)
				{
					return _robCfgAttributeRWS.Minimum;
				}
				_values.TryGetValue("mini", out var value);
				return value;
			}
		}

		public string Maximum
		{
			get
			{
				if (_robCfgAttributeRWS != null)
				{
					return _robCfgAttributeRWS.Maximum;
				}
				_values.TryGetValue("maxi", out var value);
				return value;
			}
		}

		internal RobRetainedCfgAttribute(RobCfgAttribute robCfgAttribute)
		{
			_robCfgAttributeRWS = robCfgAttribute;
		}

		internal RobRetainedCfgAttribute(Dictionary<string, string> values)
		{
			_values = values;
		}
	}
}
