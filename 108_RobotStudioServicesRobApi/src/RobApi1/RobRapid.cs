/*
 * Wraps the RAPID part of a controller connection. Each public method turns its arguments into
 * four pieces: a command verb, a resource URL (built by RapidUrlUtils or a fixed "/RAPID" root), a
 * sub-resource name and a property-argument string. It hands these to the shared connection _conn.
 * Text replies are decoded by a parser delegate, mostly through Unpack.UnpackProperties, into
 * typed results. Single requests use SendCommand, ordered blocking sequences use
 * TrySendCommandOnCurrentThread inside TaskUtils.Run, and paged lists go through
 * CollectionHelper.GetItems with a mark-based argument builder and a page parser. Subscriptions
 * register a handler with _conn.Subscribe that decodes each event before invoking the caller's
 * callback, and several calls pick resource names or refuse to run based on CheckVersion or
 * VerifyVersion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
	/// <summary>
	/// Implements IRobRapid over a RobControllerConnectionRobApi1. It keeps no state besides the
	/// connection, so every call goes to the controller and nothing is cached between calls.
	/// </summary>
	public class RobRapid : IRobRapid
	{
		/// <summary>
		/// The connection that carries every command and subscription; it is also handed back to
		/// the callbacks that take a RobControllerConnection.
		/// </summary>
		private RobControllerConnectionRobApi1 _conn;

		/// <summary>
		/// Only code in this assembly creates instances, and _conn is assigned only here.
		/// </summary>
		internal RobRapid(RobControllerConnectionRobApi1 conn)
		{
			_conn = conn;
		}

		/// <summary>
		/// Returns the same connection, typed as the RobControllerConnection base.
		/// </summary>
		public RobControllerConnection Connection
		{
			get
			{
				return _conn;
			}
		}

		/// <summary>
		/// Reads the module's ChangeCount sub-resource and returns the integer in its CC property;
		/// a reply without CC or with non-numeric text makes the parser throw.
		/// </summary>
		public Task<int> GetChangeCount(string taskName, string moduleName)
		{
			return _conn.SendCommand<int>("Get", RapidUrlUtils.ModuleUrl(taskName, moduleName), "ChangeCount", "", delegate(string s)
			{
				return int.Parse(Unpack.UnpackProperties(s)["CC"]);
			});
		}

		/// <summary>
		/// Same CC decoding as GetChangeCount, but for the task-level StrucChangeCount
		/// sub-resource.
		/// </summary>
		public Task<int> GetTaskStructuralChangeCount(string taskName)
		{
			return _conn.SendCommand<int>("Get", RapidUrlUtils.TaskUrl(taskName), "StrucChangeCount", "", delegate(string s)
			{
				return int.Parse(Unpack.UnpackProperties(s)["CC"]);
			});
		}

		/// <summary>
		/// Runs SyncPers on the current thread inside TaskUtils.Run and never faults on a
		/// controller error: a negative status yields -1. On success CC is read with TryParse,
		/// which leaves 0, not -1, when the text is not a number.
		/// </summary>
		public Task<int> TrySyncPers(string taskName, string moduleName)
		{
			return TaskUtils.Run<int>(delegate(TaskCompletionSource<int> tcs, List<Action> actionsAfterResult)
			{
				RobApiResult robApiResult = _conn.TrySendCommandOnCurrentThread("SET", RapidUrlUtils.ModuleUrl(taskName, moduleName), "SyncPers", "");
				int changeCount = -1;
				if (robApiResult.Status > -1)
				{
					int.TryParse(Unpack.UnpackProperties(robApiResult.Data)["CC"], out changeCount);
				}
				tcs.TrySetResult(changeCount);
			});
		}

		/// <summary>
		/// For RobPos 12,3 and module M the argument reads "-ExLev C -Pos 12,3 -Module M".
		/// </summary>
		public Task SetProgramPointerToPosition(string taskName, string moduleName, RobPos pos)
		{
			string propArg = $"-ExLev C -Pos {pos.Line},{pos.Column} -Module {moduleName}";
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "PP", propArg);
		}

		public Task ResetPCP(string taskName)
		{
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "ResetPP", "");
		}

		public Task<RobPCP> GetMotionPointer(string taskName)
		{
			// Reads the motion pointer (PPType MotionPP) rather than the program pointer. The
			// parser may return null when the reply holds fewer than five properties.
			return _conn.SendCommand<RobPCP>("Get", RapidUrlUtils.TaskUrl(taskName), "PPPosition", "-PPType MotionPP -ExLev Current", (string s) => ParseRobPCP(s), RobHResult.SYS_CTRL_E_NO_DATA);
		}

		public Task<uint> SubscribeOnMotionPointerChange(string taskName, Action<RobPCP> callback)
		{
			// Each event is decoded like GetMotionPointer's reply. Event text beginning with
			// "ERROR" reaches the callback as null without being parsed, so the callback has to
			// accept null.
			return _conn.Subscribe(RapidUrlUtils.TaskUrl(taskName), 5u, 0u, "PPPosition", "-PPType MotionPP -ExLev Current -Subscribe", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, delegate(RobEventData data)
			{
				RobPCP robPCP = ((!data.Data.StartsWith("ERROR")) ? ParseRobPCP(data.Data) : null);
				callback(robPCP);
			});
		}

		/// <summary>
		/// Shared decoder for program and motion pointer replies. With fewer than five properties
		/// it returns null instead of throwing. With five or more it reads BegPos, EndPos, Module
		/// and Routine, and a missing one of these throws from the dictionary indexer.
		/// </summary>
		private static RobPCP ParseRobPCP(string s)
		{
			Dictionary<string, string> dictionary = Unpack.UnpackProperties(s);
			if (dictionary.Count < 5)
			{
				return null;
			}
			return new RobPCP
			{
				Range = new RobPosExt(Unpack.ParseRobPos(dictionary["BegPos"]), Unpack.ParseRobPos(dictionary["EndPos"])),
				ModuleName = dictionary["Module"],
				RoutineName = dictionary["Routine"]
			};
		}

		/// <summary>
		/// -PPType PP
		/// </summary>
		public Task<RobPCP> GetProgramPointerPosition(string taskName)
		{
			// Same request and decoder as GetMotionPointer except for the pointer type and the
			// result code passed as the last argument.
			return _conn.SendCommand<RobPCP>("Get", RapidUrlUtils.TaskUrl(taskName), "PPPosition", "-PPType PP -ExLev Current", (string s) => ParseRobPCP(s), RobHResult.SYS_CTRL_E_EXEC_STATE);
		}

		/// <summary>
		/// -PPType PP
		/// </summary>
		public Task<uint> SubscribeOnPCPChange(string taskName, Action<RobPCP> callback)
		{
			// ERROR events give a null RobPCP, as in SubscribeOnMotionPointerChange.
			return _conn.Subscribe(RapidUrlUtils.TaskUrl(taskName), 4u, 0u, "PPPosition", "-PPType PP -ExLev Current -Subscribe", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, delegate(RobEventData data)
			{
				RobPCP robPCP = ((!data.Data.StartsWith("ERROR")) ? ParseRobPCP(data.Data) : null);
				callback(robPCP);
			});
		}

		public Task<string> GetProductionEntryPoint(string taskName)
		{
			// The reply text is returned unchanged.
			return _conn.SendCommand<string>("Get", RapidUrlUtils.TaskUrl(taskName), "ProductionEntryPoint", "", (string s) => s);
		}

		public Task<RobTaskState> GetTaskState(string taskName)
		{
			// Controllers for which CheckVersion(5, 10, 0) holds are asked for TaskState; others
			// are asked for the older State sub-resource.
			string subResourceName = (_conn.CheckVersion(5, 10, 0) ? "TaskState" : "State");
			return _conn.SendCommand<RobTaskState>("Get", RapidUrlUtils.TaskUrl(taskName), subResourceName, "", delegate(string s)
			{
				// Matching is by substring in a fixed order, so text containing both "Loaded" and
				// "Linked" maps to Loaded. Text with none of the four words throws
				// ArgumentException.
				if (s.IndexOf("Loaded") > -1)
				{
					return RobTaskState.Loaded;
				}
				if (s.IndexOf("Inited") > -1)
				{
					return RobTaskState.Initiated;
				}
				if (s.IndexOf("Linked") > -1)
				{
					return RobTaskState.Linked;
				}
				if (s.IndexOf("Empty") > -1)
				{
					return RobTaskState.Empty;
				}
				throw new ArgumentException("Unknown state: " + s);
			});
		}

		/// <summary>
		/// Links the task and reports RAPID errors as a value rather than a failure. The semantic
		/// and syntax error statuses complete the task with Semantic or Syntax, any other negative
		/// status faults it with RobApiException, and a non-negative status yields None. Error
		/// details come from GetLastBuildErrors.
		/// </summary>
		public Task<RobRapidError> Build(string taskName)
		{
			return TaskUtils.Run<RobRapidError>(delegate(TaskCompletionSource<RobRapidError> tcs, List<Action> actionsAfterResult)
			{
				RobApiResult robApiResult = _conn.TrySendCommandOnCurrentThread("SET", RapidUrlUtils.TaskUrl(taskName), "Link", "");
				if (robApiResult.Status < 0)
				{
					// The unchecked cast turns the enum constant into an int without overflow
					// checking, so it can be compared with the signed Status.
					if (robApiResult.Status == unchecked((int)RobHResult.SYS_CTRL_E_RAPID_SEMANTIC_ERROR))
					{
						tcs.SetResult(RobRapidError.Semantic);
					}
					else if (robApiResult.Status == unchecked((int)RobHResult.SYS_CTRL_E_RAPID_SYNTAX_ERROR))
					{
						tcs.SetResult(RobRapidError.Syntax);
					}
					else
					{
						tcs.SetException(new RobApiException(robApiResult, "RobRapid.Build"));
					}
				}
				else
				{
					tcs.SetResult(RobRapidError.None);
				}
			});
		}

		/// <summary>
		/// Pages through the task's BuildErrors list with CollectionHelper. buildArgs asks for all
		/// elements from a mark, and unpackItems turns one reply page into items plus the mark and
		/// More flag for the next request.
		/// </summary>
		public Task<RobBuildErrorMsg[]> GetLastBuildErrors(string taskName)
		{
			// For mark 0 the arguments read "-mark 0 -noelts -1 -cc 0".
			Func<uint, string> buildArgs = (uint mark) => string.Format("-mark {0} -noelts {1} -cc 0", mark, -1);
			Func<string, EnumResult<RobBuildErrorMsg>> unpackItems = delegate(string s)
			{
				// Splitting at the first tab only separates the header from the entry text, which
				// still contains tabs of its own.
				string[] parts = s.Split(new char[1] { '\t' }, 2);
				// The header has the form "-noelts,all,mark,cc" followed by values. Value 0 is
				// parsed only to validate it. The next mark is the returned mark plus one, and a
				// positive second value ("all") means no more items remain.
				string[] header = parts[0].Substring("-noelts,all,mark,cc".Length).Split(new char[1] { ',' });
				int.Parse(header[0]);
				uint nextMark = uint.Parse(header[2]) + 1;
				bool allReturned = int.Parse(header[1]) > 0;
				List<RobBuildErrorMsg> list = new List<RobBuildErrorMsg>();
				string[] entries = Array.Empty<string>();
				if (parts.Length > 1)
				{
					// Removing the three markers leaves the entries as consecutive triples:
					// number-and-location, change count and arguments. The loop therefore steps by
					// three, and the middle piece is not read.
					entries = parts[1].Split(new string[3] { "-Num", "-CC", "-Arg" }, StringSplitOptions.RemoveEmptyEntries);
				}
				for (int i = 0; i < entries.Length; i += 3)
				{
					string[] numberParts = entries[i].Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					string[] location = numberParts[1].Split(new char[1] { '\t' });
					// Argument text is cut at tabs and at the S:, F: and L: prefixes, and each
					// piece is trimmed of colons and double quotes. The first piece is then
					// removed with RemoveAt(0).
					List<string> arguments = new List<string>(entries[i + 2].Split(new string[4] { "\t", "S:", "F:", "L:" }, StringSplitOptions.RemoveEmptyEntries).Select((string a) => a.Trim(':', '"')));
					arguments.RemoveAt(0);
					// Every build error becomes an error-type event-log message with domain 4 and
					// the parsed number.
					RobEventLogMessage elogMsg = new RobEventLogMessage
					{
						Domain = 4,
						Type = RobEventLogMessageType.Error,
						Number = int.Parse(numberParts[0]),
						Arguments = arguments.ToArray()
					};
					list.Add(new RobBuildErrorMsg
					{
						TaskName = location[0],
						ModuleName = location[1],
						Pos = new RobPos(int.Parse(location[2]), int.Parse(location[3])),
						ElogMsg = elogMsg
					});
				}
				return new EnumResult<RobBuildErrorMsg>
				{
					Items = list.ToArray(),
					More = !allReturned,
					Mark = nextMark
				};
			};
			// Enumeration starts at mark 0 on the task URL.
			return CollectionHelper<RobBuildErrorMsg>.GetItems(_conn, "GET", RapidUrlUtils.TaskUrl(taskName), "BuildErrors", 0u, buildArgs, unpackItems);
		}

		public Task<RobModuleAttributes> GetModuleAttributes(string taskName, string moduleName)
		{
			// The ModInfo reply is decoded by UnpackModuleAttributes.
			return _conn.SendCommand<RobModuleAttributes>("Get", RapidUrlUtils.ModuleUrl(taskName, moduleName), "ModInfo", "", UnpackModuleAttributes);
		}

		/// <summary>
		/// Reads the first six characters as a bit string, least significant bit first, so a '1' at
		/// index i adds 2^i. For "101001" the value is 1 + 4 + 32 = 37, cast straight to
		/// RobModuleAttributes. Any other character counts as 0, and a reply shorter than six
		/// characters throws IndexOutOfRangeException.
		/// </summary>
		private RobModuleAttributes UnpackModuleAttributes(string s)
		{
			uint attributes = 0u;
			uint bit = 1u;
			for (int i = 0; i < 6; i++)
			{
				if (s[i] == '1')
				{
					attributes += bit;
				}
				bit *= 2;
			}
			return (RobModuleAttributes)attributes;
		}

		/// <summary>
		/// Pages through the controller-wide TaskPanel list. Each page is a "-noelts,all,mark,cc"
		/// header followed by one "-task ..." block per task.
		/// </summary>
		public Task<RobTaskPanelItem[]> GetTaskPanel()
		{
			Func<uint, string> buildArgs = (uint mark) => string.Format("-mark {0} -noelts {1}", mark, -1);
			Func<string, EnumResult<RobTaskPanelItem>> unpackItems = delegate(string s)
			{
				int firstTaskIndex = s.IndexOf("-task");
				// When no "-task" appears, the whole reply is treated as header and rest is empty,
				// giving a page with no items.
				string header = ((firstTaskIndex == -1) ? s : s.Substring(0, firstTaskIndex));
				string rest = s.Substring(header.Length).Trim();
				// All header values are parsed as uint. Unlike the build-error list, the mark is
				// used as returned without adding one, and More holds while the all value is 0.
				uint[] headerValues = header.Substring("-noelts,all,mark,cc".Length).Split(new char[1] { ',' }).Select((string x) => uint.Parse(x))
					.ToArray();
				uint mark = headerValues[2];
				uint all = headerValues[1];
				List<RobTaskPanelItem> list = new List<RobTaskPanelItem>();
				while (rest.Length > 0)
				{
					// Searching from index 1 skips the "-task" at the start of rest, so each pass
					// cuts out exactly one task block.
					int nextTaskIndex = rest.IndexOf("-task", 1);
					string extractStr = ((nextTaskIndex < 0) ? rest : rest.Substring(0, nextTaskIndex));
					rest = rest.Substring(extractStr.Length).Trim();
					Dictionary<string, string> dictionary = Unpack.UnpackProperties(extractStr);
					RobTaskPanelItem robTaskPanelItem = new RobTaskPanelItem();
					robTaskPanelItem.Name = dictionary["task"];
					// A state other than on, off or na (in any case) leaves State at its default.
					switch (dictionary["state"].ToLowerInvariant())
					{
					case "on":
						robTaskPanelItem.State = RobTaskSelectionState.On;
						break;
					case "off":
						robTaskPanelItem.State = RobTaskSelectionState.Off;
						break;
					case "na":
						robTaskPanelItem.State = RobTaskSelectionState.NotApplicable;
						break;
					}
					robTaskPanelItem.IsMotionTask = RwsHelper.IsTrue(dictionary["motion"]);
					list.Add(robTaskPanelItem);
				}
				return new EnumResult<RobTaskPanelItem>
				{
					Items = list.ToArray(),
					Mark = mark,
					More = (all == 0)
				};
			};
			// Starts at mark 0 on the /RAPID root.
			return CollectionHelper<RobTaskPanelItem>.GetItems(_conn, "GET", "/RAPID", "TaskPanel", 0u, buildArgs, unpackItems);
		}

		public Task<string> GetModuleText(string taskName, string moduleName)
		{
			// Builds the module URL and uses the URL overload.
			return GetModuleText(RapidUrlUtils.ModuleUrl(taskName, moduleName));
		}

		/// <summary>
		/// Downloads a module's full text in chunks, in order and on one thread, because each
		/// request begins where the previous reply said the text stopped. A leading slash is added
		/// when the URL lacks one.
		/// </summary>
		public Task<string> GetModuleText(string url)
		{
			if (!url.StartsWith("/"))
			{
				url = "/" + url;
			}
			return TaskUtils.Run<string>(delegate(TaskCompletionSource<string> tcs, List<Action> actionsAfterResult)
			{
				StringBuilder stringBuilder = new StringBuilder();
				bool done = false;
				int line = 1;
				int column = 1;
				while (true)
				{
					// Each request runs from the current position to the end (-1,-1). The reply
					// header carries begin line and column, end line and column, a value that is
					// "1" while more text follows, one more number, and then the text.
					RobApiResult robApiResult = _conn.TrySendCommandOnCurrentThread("Get", url, "TextRange", $"-BegPos {line},{column} -EndPos -1,-1", 360000);
					if (robApiResult.Status < 0)
					{
						tcs.SetException(new RobApiException(robApiResult, "GetModuleText " + url));
						break;
					}
					string[] head = Unpack.ParseRegex(robApiResult.Data, "-Head\\s*(\\d+)\\s*,\\s*(\\d+)\\s*;\\s*(\\d+)\\s*,\\s*(\\d+)\\s*;\\s*(\\d+)\\s*;\\s*(\\d+)\\s*;(.*)");
					// This applies on Unicode-capable controllers for which CheckVersion(7, 7, 0)
					// is false. A chunk is treated as corrupt and faults the task, instead of
					// being joined, if its end column is 0 while its text ends in a newline, or if
					// its last char value is above 55295.
					if (_conn.HasUnicodeSupport && !_conn.CheckVersion(7, 7, 0) && ((head[4] == "0" && head[7].LastOrDefault() == '\n') || head[7].LastOrDefault() > 55295))
					{
						tcs.SetException(new RobApiException(RobHResult.ROBAPI_E_INVALID_DATA, string.Format(CultureInfo.InvariantCulture, "The request for a module text resulted in a corrupt text.")));
						break;
					}
					// The first chunk, or one requested from column 0, is kept whole. Later chunks
					// drop their first character because the request began at the previous chunk's
					// end position. Example: a first reply ending at 40,12 with value 1 leads to a
					// request from 40,12, and that reply's first char is skipped.
					if (stringBuilder.Length == 0 || column == 0)
					{
						stringBuilder.Append(head[7]);
					}
					else
					{
						stringBuilder.Append(head[7].Substring(1));
					}
					int receivedLine = int.Parse(head[1]);
					// A reply that starts on a different line than requested faults the task
					// rather than splicing text in the wrong place.
					if (receivedLine != line)
					{
						tcs.SetException(new RobApiException(RobHResult.ROBAPI_E_INVALID_DATA, $"The requested module text was not received (requested line {line}, received line {receivedLine})."));
						break;
					}
					// Value "1" moves the next request to the end position from the header; any
					// other value finishes the text.
					if (head[5] == "1")
					{
						line = int.Parse(head[3]);
						column = int.Parse(head[4]);
					}
					else
					{
						done = true;
					}
					if (done)
					{
						tcs.SetResult(stringBuilder.ToString());
						break;
					}
				}
			});
		}

		/// <summary>
		/// Strips a "ctrl:" prefix and rewrites the path with FixVirtualRootPath before quoting it
		/// into -File, and adds -Replace only in Replace mode. A negative status throws. The tuple
		/// carries the name after "-NewModuleName " in the reply and the status itself, which can
		/// be a non-zero success code.
		/// </summary>
		public async Task<Tuple<string, RobHResult>> LoadModuleFromController(string taskName, string controllerPath, RobRapidLoadMode loadMode)
		{
			if (controllerPath.StartsWith("ctrl:"))
			{
				controllerPath = controllerPath.Substring(5);
			}
			controllerPath = FileUtils.FixVirtualRootPath(_conn, controllerPath);
			string propArg = "-File \"" + controllerPath + "\"";
			if (loadMode == RobRapidLoadMode.Replace)
			{
				propArg += " -Replace";
			}
			RobApiResult robApiResult = await _conn.TrySendCommand("Set", RapidUrlUtils.TaskUrl(taskName), "LoadModule", propArg, 360000).ConfigureAwait(continueOnCapturedContext: false);
			if (robApiResult.Status < 0)
			{
				throw new RobApiException(robApiResult, "LoadModuleFile");
			}
			return new Tuple<string, RobHResult>(robApiResult.Data.Substring("-NewModuleName ".Length), (RobHResult)robApiResult.Status);
		}

		/// <summary>
		/// Replaces a module's text with a controller file, using the same "ctrl:" stripping and
		/// virtual-root rewrite as LoadModuleFromController.
		/// </summary>
		public async Task<RobSetTextResult> SetModuleTextFromController(string taskName, string moduleName, string controllerPath)
		{
			if (controllerPath.StartsWith("ctrl:"))
			{
				controllerPath = controllerPath.Substring(5);
			}
			controllerPath = FileUtils.FixVirtualRootPath(_conn, controllerPath);
			string propArg = $"-FilePath \"{controllerPath}\"";
			string moduleUrl = RapidUrlUtils.ModuleUrl(taskName, moduleName);
			RobApiResult robApiResult = await _conn.TrySendCommand("Set", moduleUrl, "Text", propArg, 360000).ConfigureAwait(continueOnCapturedContext: false);
			// A first answer of SYS_CTRL_E_INVALIDARG triggers one identical retry. The second
			// result is then handled like any other, so a second failure throws.
			if (robApiResult.Status == unchecked((int)RobHResult.SYS_CTRL_E_INVALIDARG))
			{
				robApiResult = await _conn.TrySendCommand("Set", moduleUrl, "Text", propArg, 360000).ConfigureAwait(continueOnCapturedContext: false);
			}
			if (robApiResult.Status < 0)
			{
				throw new RobApiException(robApiResult, "SetModuleText " + moduleUrl);
			}
			// The change count and any new module name come from UnpackSetText.
			return UnpackSetText(robApiResult.Data);
		}

		public Task DeleteModule(string taskName, string moduleName)
		{
			// The module name is sent in double quotes.
			string propArg = $"-Name \"{moduleName}\"";
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "DeleteModule", propArg);
		}

		public Task<string> GetTextRange(string taskName, string moduleName, RobPosExt range)
		{
			// For the range 3,1 to 5,10 the argument reads "-BegPos 3,1 -EndPos 5,10".
			string propArg = $"-BegPos {range.StartPos.Line},{range.StartPos.Column} -EndPos {range.EndPos.Line},{range.EndPos.Column}";
			return _conn.SendCommand<string>("Get", RapidUrlUtils.ModuleUrl(taskName, moduleName), "TextRange", propArg, delegate(string s)
			{
				// The text after "-Head " is split on commas and semicolons into at most seven
				// parts, so the final text part keeps any commas or semicolons of its own. Part 4
				// is a status that must be 0, otherwise RobApiException is thrown.
				string[] fields = s.Substring("-Head ".Length).Split(new char[2] { ',', ';' }, 7);
				int status = int.Parse(fields[4]);
				if (status != 0)
				{
					throw new RobApiException(-1, "GetTextRange() failed. Status = " + status);
				}
				return fields[6];
			});
		}

		/// <summary>
		/// Edits a span of module text. replaceMode selects After, Before or Replace, queryMode
		/// selects Try or Force, and the text is sent after its length.
		/// </summary>
		public Task<RobSetTextResult> SetTextRange(string taskName, string moduleName, RobReplaceMode replaceMode, RobPosExt range, string text, RobQueryMode queryMode)
		{
			// Where CheckVersion(5, 8, 0) is false, InsertBefore is sent as a replacement of the
			// empty span that ends one column before the start. Start 10,5 becomes the range 10,5
			// to 10,4.
			if (!_conn.CheckVersion(5, 8, 0) && replaceMode == RobReplaceMode.InsertBefore)
			{
				range.EndPos = new RobPos(range.StartPos.Line, range.StartPos.Column - 1);
				replaceMode = RobReplaceMode.ReplaceText;
			}
			// For InsertAfter, Try and the text "x:=1;" the argument ends with "-QMode Try -Text 5
			// x:=1;".
			string propArg = $"-InsMode {((replaceMode == RobReplaceMode.InsertAfter) ? "After" : ((replaceMode == RobReplaceMode.InsertBefore) ? "Before" : "Replace"))} -BegPos {range.StartPos.Line},{range.StartPos.Column} -EndPos {range.EndPos.Line},{range.EndPos.Column} -QMode {((queryMode == RobQueryMode.Try) ? "Try" : "Force")} -Text {text.Length} {text}";
			// The whole argument, text included, must fit MaxMessageSize. If it does not, nothing
			// is sent: Try mode completes with null, and Force mode returns a task faulted with
			// ArgumentException.
			if (propArg.Length > _conn.MaxMessageSize)
			{
				if (queryMode == RobQueryMode.Try)
				{
					return Task.FromResult<RobSetTextResult>(null);
				}
				return TaskUtils.Fail<RobSetTextResult>(new ArgumentException("Text too long"));
			}
			return TaskUtils.Run<RobSetTextResult>(delegate(TaskCompletionSource<RobSetTextResult> tcs, List<Action> actionsAfterResult)
			{
				// Controllers with Unicode support receive the SETU verb instead of Set.
				string commandStr = (_conn.HasUnicodeSupport ? "SETU" : "Set");
				RobApiResult robApiResult = _conn.TrySendCommandOnCurrentThread(commandStr, RapidUrlUtils.ModuleUrl(taskName, moduleName), "TextRange", propArg);
				if (robApiResult.Status < 0)
				{
					// In Try mode an execution-context conflict also completes with null, so null
					// covers both the size case and the conflict case. Any other error faults the
					// task.
					if (queryMode == RobQueryMode.Try && robApiResult.Status == unchecked((int)RobHResult.SYS_CTRL_E_EXEC_CONTEXT_CONFLICT))
					{
						tcs.SetResult(null);
					}
					else
					{
						tcs.SetException(new RobApiException(robApiResult, "SetTextRange"));
					}
				}
				else
				{
					tcs.SetResult(UnpackSetText(robApiResult.Data));
				}
			});
		}

		/// <summary>
		/// Each property is optional, and a missing CC or NewModuleName leaves that field at its
		/// default. A CC that is present but not a number throws.
		/// </summary>
		private RobSetTextResult UnpackSetText(string s)
		{
			Dictionary<string, string> dictionary = Unpack.UnpackProperties(s);
			RobSetTextResult robSetTextResult = new RobSetTextResult();
			if (dictionary.ContainsKey("CC"))
			{
				robSetTextResult.ChangeCount = int.Parse(dictionary["CC"]);
			}
			if (dictionary.ContainsKey("NewModuleName"))
			{
				robSetTextResult.NewModuleName = dictionary["NewModuleName"];
			}
			return robSetTextResult;
		}

		public Task<RobPos> SearchText(string taskName, string moduleName, RobPos startPos, string text)
		{
			return SearchText(RapidUrlUtils.ModuleUrl(taskName, moduleName), startPos, text);
		}

		public Task<RobPos> SearchText(string moduleUrl, RobPos startPos, string text)
		{
			string commandStr = (_conn.HasUnicodeSupport ? "GETU" : "Get");
			string propArg = $"-BegPos {startPos.Line},{startPos.Column} -Text \"{text}\"";
			Func<string, RobPos> unpackResult = delegate(string s)
			{
				string[] position = s.Split(new char[2] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
				return new RobPos(int.Parse(position[0]), int.Parse(position[1]));
			};
			return _conn.SendCommand<RobPos>(commandStr, moduleUrl, "SearchText", propArg, unpackResult);
		}

		public Task<long> GetTaskId(string taskName)
		{
			return _conn.SendCommand<long>("Get", RapidUrlUtils.TaskUrl(taskName), "TaskId", "", (string s) => UnpackTaskId(s));
		}

		/// <summary>
		/// Returns 0 when TaskId is missing or not a number, so 0 also stands for an unreadable
		/// reply.
		/// </summary>
		private long UnpackTaskId(string s)
		{
			Dictionary<string, string> dictionary = Unpack.UnpackProperties(s);
			long result = 0L;
			if (dictionary.ContainsKey("TaskId"))
			{
				long.TryParse(dictionary["TaskId"], out result);
			}
			return result;
		}

		public Task<RobExecutionState> GetTaskExecutionState(string taskName)
		{
			// Uses ExecutionState where CheckVersion(5, 10, 0) holds and State otherwise. Both
			// replies go through UnpackExecutionState.
			string subResourceName = (_conn.CheckVersion(5, 10, 0) ? "ExecutionState" : "State");
			return _conn.SendCommand<RobExecutionState>("Get", RapidUrlUtils.TaskUrl(taskName), subResourceName, "", UnpackExecutionState);
		}

		public Task<uint> SubscribeOnTaskExecutionStateChange(string taskName, Action<string, RobExecutionState> callback)
		{
			// Picks the sub-resource the same way as GetTaskExecutionState, and passes the task
			// name along with the decoded state.
			string subscribeResource = (_conn.CheckVersion(5, 10, 0) ? "ExecutionState" : "State");
			return _conn.Subscribe(RapidUrlUtils.TaskUrl(taskName), 0u, 0u, subscribeResource, "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, delegate(RobEventData data)
			{
				callback(taskName, UnpackExecutionState(data.Data));
			});
		}

		/// <summary>
		/// A reply without an ExecutionState property yields Unknown. A present value other than
		/// ready, stopped, started or uninited (in any case) throws ArgumentException.
		/// </summary>
		private RobExecutionState UnpackExecutionState(string s)
		{
			string value;
			if (!Unpack.UnpackProperties(s).TryGetValue("ExecutionState", out value))
			{
				return RobExecutionState.Unknown;
			}
			switch (value.ToLowerInvariant())
			{
			case "ready":
				return RobExecutionState.Ready;
			case "stopped":
				return RobExecutionState.Stopped;
			case "started":
				return RobExecutionState.Started;
			case "uninited":
				return RobExecutionState.UnInitiated;
			default:
				throw new ArgumentException("Invalid state");
			}
		}

		public Task<RobControllerExecutionState> GetControllerExecutionState()
		{
			return _conn.SendCommand<RobControllerExecutionState>("Get", "/RAPID", "CycleOn", "", UnpackControllerExecutionState);
		}

		/// <summary>
		/// Unlike UnpackExecutionState, a missing or unrecognised CycleOn value yields Unknown
		/// instead of throwing; "on" is Running and "off" is Stopped.
		/// </summary>
		private RobControllerExecutionState UnpackControllerExecutionState(string s)
		{
			string value;
			if (!Unpack.UnpackProperties(s).TryGetValue("CycleOn", out value))
			{
				return RobControllerExecutionState.Unknown;
			}
			switch (value.ToLowerInvariant())
			{
			case "on":
				return RobControllerExecutionState.Running;
			case "off":
				return RobControllerExecutionState.Stopped;
			default:
				return RobControllerExecutionState.Unknown;
			}
		}

		public Task<uint> SubscribeOnControllerExecutionState(Action<RobControllerConnection, RobControllerExecutionState> callback)
		{
			// Each CycleOnSub event is decoded by UnpackControllerExecutionState, and the callback
			// also receives the connection.
			return _conn.Subscribe("/RAPID", 3u, 2147483647u, "CycleOnSub", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, delegate(RobEventData data)
			{
				callback(_conn, UnpackControllerExecutionState(data.Data));
			});
		}

		public Task<uint> SubscribeOnExecutionEvents(Action<RobExecutionEventData> callback)
		{
			// Uses the on-event filter rather than mirror change; each event is decoded by
			// UnpackExecutionEvent.
			return _conn.Subscribe("/RAPID", 0u, 2147483647u, "ExecStateSub", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT, RobContainData.Data, delegate(RobEventData data)
			{
				callback(UnpackExecutionEvent(data.Data));
			});
		}

		/// <summary>
		/// Splits the event text on spaces into task (field 1), event kind (field 2) and optional
		/// detail (field 3); field 0 is not read. For "x T_ROB1 STOP STEP" the result is T_ROB1,
		/// Stop and Stop_Step. Fewer than three fields or an unknown kind throw ArgumentException.
		/// </summary>
		private RobExecutionEventData UnpackExecutionEvent(string s)
		{
			string[] fields = s.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (fields.Length < 3)
			{
				throw new ArgumentException("UnpackExecutionEvent. Could not parse data '" + s + "'");
			}
			RobExecutionEventData result = default(RobExecutionEventData);
			result.Task = fields[1];
			string info = ((fields.Length > 3) ? fields[3] : string.Empty);
			switch (fields[2])
			{
			case "START":
				result.Event = RobExecutionEvent.Start;
				result.EventInfo = RobExecutionEventInfo.Start;
				// Detail EVENTRTN replaces the default EventInfo of both START and RESTART with
				// Start_EventRoutine.
				if (info == "EVENTRTN")
				{
					result.EventInfo = RobExecutionEventInfo.Start_EventRoutine;
				}
				break;
			case "RESTART":
				result.Event = RobExecutionEvent.Start;
				result.EventInfo = RobExecutionEventInfo.Start_Restart;
				if (info == "EVENTRTN")
				{
					result.EventInfo = RobExecutionEventInfo.Start_EventRoutine;
				}
				break;
			case "STOP":
				result.Event = RobExecutionEvent.Stop;
				result.EventInfo = UnpackExecutionEventInfo(info);
				break;
			// Regain events carry no detail, so EventInfo is Undefined.
			case "REGAIN_START":
				result.Event = RobExecutionEvent.RegainStart;
				result.EventInfo = RobExecutionEventInfo.Undefined;
				break;
			case "REGAIN_READY":
				result.Event = RobExecutionEvent.RegainStop;
				result.EventInfo = RobExecutionEventInfo.Undefined;
				break;
			default:
				throw new ArgumentException("UnpackExecutionEvent. Unknown event " + fields[2]);
			}
			return result;
		}

		/// <summary>
		/// Maps a STOP event's detail word to its EventInfo. A STOP event without detail passes the
		/// empty string and therefore throws, like any unknown word.
		/// </summary>
		private RobExecutionEventInfo UnpackExecutionEventInfo(string s)
		{
			switch (s)
			{
			case "STOPINSTR":
				return RobExecutionEventInfo.Stop_Instr;
			case "EXIT":
				return RobExecutionEventInfo.Stop_Exit;
			case "READY":
				return RobExecutionEventInfo.Stop_Ready;
			case "READY_USERPC":
				return RobExecutionEventInfo.Stop_UserRoutineReady;
			case "STEP":
				return RobExecutionEventInfo.Stop_Step;
			case "BREAK":
				return RobExecutionEventInfo.Stop_Break;
			case "STOP":
				return RobExecutionEventInfo.Stop;
			case "ERROR":
				return RobExecutionEventInfo.Stop_Error;
			case "PASTBOSMTS":
				return RobExecutionEventInfo.Stop_AtBeginning;
			case "STRUCTSMT":
				return RobExecutionEventInfo.Stop_AtStructure;
			case "READY_SHELF":
				return RobExecutionEventInfo.Stop_EventRoutineReady;
			case "STEPWISE":
				return RobExecutionEventInfo.Stop_Motion;
			case "UNDO":
				return RobExecutionEventInfo.Stop_Undo;
			default:
				throw new ArgumentException("UnpackExecutionEvent. Unknown info-parameter " + s);
			}
		}

		public Task StartExecution(RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false)
		{
			// Controller-wide form: the null task name sends the command to /RAPID instead of a
			// task URL.
			return StartExecution(null, regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks);
		}

		public Task StartExecution(string taskName, RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false)
		{
			// Sends through StartExecution<T> with SendCommand as the sender; its returned Task is
			// cast to Task<object> to fit the generic signature.
			return StartExecution<object>(taskName, regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks, (string url, string args) => (Task<object>)_conn.SendCommand("SET", url, "Start", args));
		}

		public Task<RobApiResult> TryStartExecution(RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false)
		{
			return TryStartExecution(null, regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks);
		}

		public Task<RobApiResult> TryStartExecution(string taskName, RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain = false, bool stopAtBreakpoint = false, bool useTspStateForAllTasks = false)
		{
			// Same argument building, but sent with TrySendCommand so the caller receives the
			// RobApiResult to inspect.
			return StartExecution(taskName, regainMode, executionMode, cycle, preCheckCallChain, stopAtBreakpoint, useTspStateForAllTasks, (string url, string args) => _conn.TrySendCommand("SET", url, "Start", args));
		}

		/// <summary>
		/// Builds the Start argument in a fixed order: regain mode, execution mode, cycle,
		/// condition, then optional flags. Invalid input returns a faulted task rather than
		/// throwing. Example: Continue, StepOver and cycle 3 with default flags give "-RegainMode
		/// Enter -ExecMode StepOver -Cycle 3 -Condition None".
		/// </summary>
		private Task<T> StartExecution<T>(string taskName, RobRegainMode regainMode, RobExecutionMode executionMode, int cycle, bool preCheckCallChain, bool stopAtBreakpoint, bool useTspStateForAllTasks, Func<string, string, Task<T>> sendCmd)
		{
			string propArg;
			switch (regainMode)
			{
			case RobRegainMode.Continue:
				propArg = "-RegainMode Enter";
				break;
			case RobRegainMode.Regain:
				propArg = "-RegainMode Regain";
				break;
			case RobRegainMode.Clear:
				propArg = "-RegainMode Clear";
				break;
			case RobRegainMode.ContinueConsume:
				propArg = "-RegainMode EnterConsume";
				break;
			default:
				return TaskUtils.Fail<T>(new ArgumentException("regainMode"));
			}
			switch (executionMode)
			{
			case RobExecutionMode.Continous:
				propArg += " -ExecMode Continous";
				break;
			case RobExecutionMode.StepIn:
				propArg += " -ExecMode StepIn";
				break;
			case RobExecutionMode.StepOver:
				propArg += " -ExecMode StepOver";
				break;
			case RobExecutionMode.StepOut:
				propArg += " -ExecMode StepOutOf";
				break;
			case RobExecutionMode.StepBack:
				propArg += " -ExecMode StepBack";
				break;
			case RobExecutionMode.StepLast:
				propArg += " -ExecMode StepLast";
				break;
			case RobExecutionMode.StepMotion:
				propArg += " -ExecMode StepWise";
				break;
			default:
				return TaskUtils.Fail<T>(new ArgumentException("executionMode"));
			}
			// Negative values are codes: -1 is Forever, -3 is AsIs and -2 is Undefined. Values
			// from 0 to 32767 are sent as a count, and values below -3 or above 32767 are
			// rejected.
			switch (cycle)
			{
			case -1:
				propArg += " -Cycle Forever";
				break;
			case -3:
				propArg += " -Cycle AsIs";
				break;
			case -2:
				// Undefined is accepted only with a null task name and only where CheckVersion(5,
				// 11, 0) holds.
				if (taskName != null)
				{
					return TaskUtils.Fail<T>(new ArgumentException("cycle"));
				}
				if (!_conn.CheckVersion(5, 11, 0))
				{
					return TaskUtils.Fail<T>(new ArgumentException("RobExecutionCycle.Undefined supported from RW5.11"));
				}
				propArg += " -Cycle Undefined";
				break;
			default:
				if (cycle < 0 || cycle > 32767)
				{
					return TaskUtils.Fail<T>(new ArgumentException("cycle"));
				}
				// InvariantCulture keeps the count in plain digits whatever the current culture
				// is.
				propArg = propArg + " -Cycle " + cycle.ToString(CultureInfo.InvariantCulture);
				break;
			}
			if (preCheckCallChain)
			{
				propArg += " -Condition CallChain";
			}
			else
			{
				propArg += " -Condition None";
			}
			if (stopAtBreakpoint)
			{
				propArg += " -StopAtBreakPoint";
			}
			if (useTspStateForAllTasks)
			{
				propArg += " -AllTasksByTSP";
			}
			string url = "/RAPID";
			// A task name selects /RAPID/<task>; null keeps the /RAPID root.
			if (taskName != null)
			{
				url = url + "/" + taskName;
			}
			return sendCmd(url, propArg);
		}

		public Task StopExecution(RobStopMode stopMode, bool useTspStateForAllTasks = false)
		{
			return StopExecution(null, stopMode, useTspStateForAllTasks);
		}

		/// <summary>
		/// Maps stopMode to its -StopMode word, and an unknown value returns a faulted task.
		/// -AllTasksByTSP is appended when asked, and the URL follows the same null-task rule as
		/// StartExecution.
		/// </summary>
		public Task StopExecution(string taskName, RobStopMode stopMode, bool useTspStateForAllTasks = false)
		{
			string propArg;
			switch (stopMode)
			{
			case RobStopMode.Cycle:
				propArg = "-StopMode Cycle";
				break;
			case RobStopMode.Instruction:
				propArg = "-StopMode Instruction";
				break;
			case RobStopMode.Stop:
				propArg = "-StopMode Stop";
				break;
			case RobStopMode.QuickStop:
				propArg = "-StopMode QuickStop";
				break;
			default:
				return TaskUtils.Fail(new ArgumentException("stopMode"));
			}
			if (useTspStateForAllTasks)
			{
				propArg += " -AllTasksByTSP";
			}
			string url = "/RAPID";
			if (taskName != null)
			{
				url = url + "/" + taskName;
			}
			return _conn.SendCommand("SET", url, "Stop", propArg);
		}

		/// <summary>
		/// Asks the /RAPID root for SymbolProperties with the symbol URL as argument. The name is
		/// the text after the URL's last slash: "T_ROB1/Main/reg1" gives reg1, and a URL without a
		/// slash is used whole. The reply is split on semicolons, and a leading field such as "#2"
		/// is consumed as the module type before RobSymbol.Parse reads from index i.
		/// </summary>
		public Task<RobSymbol> GetSymbol(string url)
		{
			return _conn.SendCommand<RobSymbol>("Get", "/RAPID", "SymbolProperties", url, delegate(string s)
			{
				int lastSlash = url.LastIndexOf("/");
				string name = url.Substring(lastSlash + 1);
				string[] extSplit = s.Split(new char[1] { ';' });
				int i = 0;
				int moduleType = 0;
				if (extSplit[i][0] == '#')
				{
					moduleType = int.Parse(extSplit[i].Substring(1));
					i++;
				}
				return RobSymbol.Parse(name, url, extSplit, ref i, moduleType);
			}, RobHResult.SYS_CTRL_E_NO_SUCH_SYMBOL);
		}

		/// <summary>
		/// Pages through SearchSymbols results for props.Url. Each request sends the mark, -1 and
		/// the argument text from props, for example "0 -1 " followed by that text.
		/// </summary>
		public Task<RobSymbol[]> SearchSymbols(RobSymbolSearchProperties props)
		{
			string propArgBase = props.GetPropArgs(RobSymbolSearchOutput.All);
			Func<uint, string> buildArgs = (uint n) => $"{n} -1 " + propArgBase;
			Func<string, EnumResult<RobSymbol>> unpackItems = delegate(string s)
			{
				string[] fields = s.Split(new char[1] { ';' });
				// Field 0 must parse as 15. Anything else is reported through OnInternalException
				// with the command log text, and the search ends with an empty final page instead
				// of throwing.
				if (!int.TryParse(fields[0].Trim(), out var result) || result != 15)
				{
					string exceptionString = "SearchSymbols returned unexpected output";
					string logText = _conn.CommandLogger.GetLogText();
					RobHostServices.OnInternalException(new RobApiException(-84279293, exceptionString, logText), false);
					return new EnumResult<RobSymbol>
					{
						Items = Array.Empty<RobSymbol>(),
						More = false
					};
				}
				// Field 1 is the next mark, field 2 is parsed only to check that it is a number,
				// and a non-zero field 3 marks the last page.
				uint mark = uint.Parse(fields[1].Trim());
				int.Parse(fields[2].Trim());
				int lastBatch = int.Parse(fields[3].Trim());
				List<RobSymbol> list = new List<RobSymbol>();
				int index = 4;
				int moduleType = 0;
				// An optional "#n" field sets a module type that applies to every symbol parsed
				// from this page.
				if (fields.Length > index && fields[index][0] == '#')
				{
					moduleType = int.Parse(fields[index].Substring(1));
					index++;
				}
				while (index < fields.Length)
				{
					// Blank fields between records are skipped.
					if (string.IsNullOrWhiteSpace(fields[index]))
					{
						index++;
						continue;
					}
					RobSymbol item;
					try
					{
						// RobSymbol.Parse advances index past the fields it consumes. A failure is
						// rethrown with that index and the whole page text so the bad record can
						// be located.
						item = RobSymbol.Parse(fields, ref index, moduleType);
					}
					catch (Exception innerException)
					{
						throw new Exception(string.Format("RobSymbol Parse error at idx: {0}\n{1}", index, s), innerException);
					}
					list.Add(item);
				}
				return new EnumResult<RobSymbol>
				{
					Items = list.ToArray(),
					Mark = mark,
					More = (lastBatch == 0)
				};
			};
			return CollectionHelper<RobSymbol>.GetItems(_conn, "Get", props.Url, "SearchSymbols", 0u, buildArgs, unpackItems, RobHResult.SYS_CTRL_E_NO_SUCH_SYMBOL);
		}

		public Task<uint> SubscribeOnChange(Action<RobControllerConnection, RobRapidChangeData> callback)
		{
			// Each controller-wide ChangeCount event is decoded by ParseChangeData, and the
			// callback also receives the connection.
			return _conn.Subscribe("/RAPID", 6u, 500u, "ChangeCount", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT, RobContainData.Data, delegate(RobEventData data)
			{
				callback(_conn, ParseChangeData(data.Data));
			});
		}

		public Task<uint> SubscribeOnTaskChange(string taskName, Action<RobRapidChangeData> callback)
		{
			// Task-level form of SubscribeOnChange; the callback gets only the decoded data.
			return _conn.Subscribe(RapidUrlUtils.TaskUrl(taskName), 3u, 500u, "ChangeCount", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT, RobContainData.Data, delegate(RobEventData data)
			{
				callback(ParseChangeData(data.Data));
			});
		}

		/// <summary>
		/// Decodes "-Type &lt;kind&gt; -Task &lt;task&gt; -CC &lt;n&gt;" with an optional " -Module
		/// &lt;name&gt;", after removing one trailing NUL. "-Type module -Task T_ROB1 -CC 17
		/// -Module Main" yields Module, T_ROB1, 17 and Main. If ParseRegex gives null or fewer than
		/// four groups, every field keeps its default. An unknown kind still sets the task and the
		/// change count.
		/// </summary>
		private static RobRapidChangeData ParseChangeData(string str)
		{
			RobRapidChangeData result = new RobRapidChangeData();
			if (str.EndsWith("\0"))
			{
				str = str.Substring(0, str.Length - 1);
			}
			string[] groups = Unpack.ParseRegex(str, "-Type (\\S+) -Task (\\S+) -CC (\\d+)( -Module (\\S+))?");
			if (groups != null && groups.Length >= 4)
			{
				switch (groups[1])
				{
				case "struc":
					result.ChangeType = RobRapidChangeType.TaskStructural;
					break;
				case "prog":
					result.ChangeType = RobRapidChangeType.ProgramLoad;
					break;
				case "prgnam":
					result.ChangeType = RobRapidChangeType.ProgramName;
					break;
				case "module":
					result.ChangeType = RobRapidChangeType.Module;
					result.ModuleName = groups[5];
					break;
				}
				result.TaskName = groups[2];
				result.ChangeCount = Unpack.ParseInt(groups[3], -1);
			}
			return result;
		}

		public Task<int> GetExecutionCycle()
		{
			return _conn.SendCommand<int>("Get", "/RAPID", "Cycle", "", UnpackControllerExecutionCycle);
		}

		public Task<int> GetExecutionCycle(string taskName)
		{
			return _conn.SendCommand<int>("Get", RapidUrlUtils.TaskUrl(taskName), "Cycle", "", UnpackControllerExecutionCycle);
		}

		/// <summary>
		/// Converts cycle text into the codes StartExecution uses: Once is 1, Forever -1, Undefined
		/// -2, and digits their own value. A reply starting with "ERROR" also becomes -2, and any
		/// other text throws from int.Parse.
		/// </summary>
		private int UnpackControllerExecutionCycle(string s)
		{
			if (s == "Once")
			{
				return 1;
			}
			if (s == "Forever")
			{
				return -1;
			}
			if (s == "Undefined" || s.StartsWith("ERROR"))
			{
				return -2;
			}
			return int.Parse(s);
		}

		/// <summary>
		/// The values -1 and 1 are sent as Forever and Once. Any other value is sent as a number
		/// only if it lies in 0..32767 and CheckVersion(5, 9, 0) returns false; otherwise a task
		/// faulted with ArgumentException is returned.
		/// </summary>
		public Task SetExecutionCycle(int cycle)
		{
			string propArg;
			if (cycle == -1)
			{
				propArg = "Forever";
			}
			else if (cycle == 1)
			{
				propArg = "Once";
			}
			else
			{
				if (cycle < 0 || cycle > 32767 || _conn.CheckVersion(5, 9, 0))
				{
					return TaskUtils.Fail(new ArgumentException("cycle"));
				}
				propArg = cycle.ToString();
			}
			return _conn.SendCommand("Set", "/RAPID", "Cycle", propArg);
		}

		/// <summary>
		/// The routine name is sent as the raw argument.
		/// </summary>
		public Task SetEntryPoint(string taskName, string routine)
		{
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "EntryPoint", routine);
		}

		public Task<uint> SubscribeOnControllerExecutionCycle(Action<int> callback)
		{
			// Returns a faulted task carrying VerifyVersion's exception when it gives one.
			// Otherwise events are decoded like GetExecutionCycle's reply.
			Exception ex = _conn.VerifyVersion(5, 9, 0);
			if (ex != null)
			{
				return TaskUtils.Fail<uint>(ex);
			}
			return _conn.Subscribe("/RAPID", 8u, 100u, "Cycle", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, delegate(RobEventData data)
			{
				callback(UnpackControllerExecutionCycle(data.Data));
			});
		}

		public Task<uint> SubscribeOnTaskExecutionCycle(string taskName, Action<int> callback)
		{
			// Task-level cycle subscription without a version check.
			return _conn.Subscribe(RapidUrlUtils.TaskUrl(taskName), 2u, 100u, "Cycle", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, delegate(RobEventData data)
			{
				callback(UnpackControllerExecutionCycle(data.Data));
			});
		}

		public Task<uint> SubscribeOnTaskPanelState(Action<RobControllerConnection> callback)
		{
			// The event data is not passed on; the callback receives only the connection, and the
			// current state can be read with GetTaskPanel.
			return _conn.Subscribe("/RAPID", 2u, 2147483647u, "TaskPanelSub", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT, RobContainData.Data, delegate
			{
				callback(_conn);
			});
		}

		public Task<uint> SubscribeOnUIInstruction(Action<RobUIInstructionEvent> callback)
		{
			// Listens on the fixed /DHROOT/TPInstruction value with priority 0, decoding each
			// event with ParseUIInstructionEvent.
			string subscribeUrl = "/DHROOT/TPInstruction";
			uint subscribePriority = 0u;
			ROBCTRL_EVENT_FILTER filter = ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT;
			return _conn.Subscribe(subscribeUrl, 0u, subscribePriority, "Value", "", filter, RobContainData.Data, delegate(RobEventData data)
			{
				callback(ParseUIInstructionEvent(data.Data));
			});
		}

		/// <summary>
		/// Returns null for empty data. Otherwise the data is split at its first four commas only,
		/// so the message can contain commas, and fewer than five fields throw. For
		/// TPPrint,SEND,/stack,normal,"a, b" the result is TPWrite, Send, /stack, Normal and the
		/// message a, b.
		/// </summary>
		private RobUIInstructionEvent ParseUIInstructionEvent(string data)
		{
			RobUIInstructionEvent robUIInstructionEvent = new RobUIInstructionEvent();
			if (string.IsNullOrEmpty(data))
			{
				return null;
			}
			string[] fields = data.Split(new char[1] { ',' }, 5);
			if (fields.Length < 5)
			{
				throw new ArgumentException("data");
			}
			robUIInstructionEvent.Instruction = fields[0];
			robUIInstructionEvent.InstructionType = ParseUIInstructionType(fields[0]);
			robUIInstructionEvent.EventType = ParseUIEventType(fields[1]);
			robUIInstructionEvent.StackUrl = fields[2];
			robUIInstructionEvent.ExecutionLevel = UnpackExecutionLevel(fields[3]);
			// The message is the text after the first character and before the last double quote.
			robUIInstructionEvent.Message = fields[4].Substring(1, fields[4].LastIndexOf('"') - 1);
			return robUIInstructionEvent;
		}

		/// <summary>
		/// Unknown names give Undefined instead of throwing. INumTune and IDnumTune share
		/// UINumTune, and TPPrint maps to TPWrite.
		/// </summary>
		private RobUIInstructionType ParseUIInstructionType(string instruction)
		{
			switch (instruction)
			{
			case "IAlphaEntry":
				return RobUIInstructionType.UIAlphaEntry;
			case "IListView":
				return RobUIInstructionType.UIListView;
			case "IMessageBox":
				return RobUIInstructionType.UIMessageBox;
			case "IMsgBox":
				return RobUIInstructionType.UIMsgBox;
			case "INumEntry":
				return RobUIInstructionType.UINumEntry;
			case "INumTune":
				return RobUIInstructionType.UINumTune;
			case "IDnumTune":
				return RobUIInstructionType.UINumTune;
			case "UIShow":
				return RobUIInstructionType.UIShow;
			case "UIDisplay":
				return RobUIInstructionType.UIDisplay;
			case "TPErase":
				return RobUIInstructionType.TPErase;
			case "TPReadFK":
				return RobUIInstructionType.TPReadFK;
			case "TPReadNum":
				return RobUIInstructionType.TPReadNum;
			case "TPShow":
				return RobUIInstructionType.TPShow;
			case "TPPrint":
				return RobUIInstructionType.TPWrite;
			default:
				return RobUIInstructionType.Undefined;
			}
		}

		/// <summary>
		/// Unlike the instruction name, an unknown event type throws, so the whole event is
		/// rejected.
		/// </summary>
		private RobUIInstructionEventType ParseUIEventType(string eventType)
		{
			switch (eventType)
			{
			case "SEND":
				return RobUIInstructionEventType.Send;
			case "POST":
				return RobUIInstructionEventType.Post;
			case "ABORT":
				return RobUIInstructionEventType.Abort;
			default:
				throw new ArgumentException("eventType");
			}
		}

		/// <summary>
		/// Watches a symbol's Value, and the callback gets no data. highPriority raises the
		/// priority argument to uint.MaxValue - 1 where CheckVersion(5, 10, 0) holds and to 200
		/// otherwise; the normal priority is 0.
		/// </summary>
		public Task<uint> SubscribeOnPersistentVariable(string symbolUrl, bool highPriority, Action callback)
		{
			uint subscribePriority = 0u;
			if (highPriority)
			{
				if (_conn.CheckVersion(5, 10, 0))
				{
					subscribePriority = uint.MaxValue - 1;
				}
				else
				{
					subscribePriority = 200u;
				}
			}
			ROBCTRL_EVENT_FILTER filter = ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE;
			return _conn.Subscribe(symbolUrl, 0u, subscribePriority, "Value", "", filter, RobContainData.Data, delegate
			{
				callback();
			});
		}

		public Task<RobSymbol> GetRoutine(string taskName, string moduleName, RobPos pos)
		{
			// Asks the module for the routine at a position and parses the reply with
			// RobSymbol.Parse.
			return _conn.SendCommand<RobSymbol>("Get", RapidUrlUtils.ModuleUrl(taskName, moduleName), "Routine", $"-Pos {pos.Line},{pos.Column}", (string s) => RobSymbol.Parse(s));
		}

		public Task<RobArgument[]> GetRoutineArguments(string taskName, string moduleName, RobPos pos)
		{
			// Doubled braces produce literal ones: position 12,5 and mark 0 give "-pos {12,5}
			// -number 0 -count -1".
			Func<uint, string> buildArgs = (uint n) => $"-pos {{{pos.Line},{pos.Column}}} -number {n} -count {-1}";
			Func<string, EnumResult<RobArgument>> unpackItems = delegate(string s)
			{
				string[] parts = s.Split(new char[1] { '\t' }, 2);
				string[] header = parts[0].Substring("-noelts,all,mark,cc".Length).Split(new char[1] { ',' });
				// Header value 0 is the number of arguments on this page and sizes the array. As
				// with build errors, the next mark is the header mark plus one and More is the
				// inverse of the all flag.
				int count = int.Parse(header[0]);
				uint nextMark = uint.Parse(header[2]) + 1;
				bool allReturned = int.Parse(header[1]) > 0;
				RobArgument[] resultItems = new RobArgument[count];
				// A page with no body after the tab gives no items.
				if (parts.Length < 2)
				{
					return new EnumResult<RobArgument>
					{
						Items = Array.Empty<RobArgument>(),
						More = !allReturned,
						Mark = nextMark
					};
				}
				// Only a body starting with "[2]" is understood; any other prefix throws
				// RobApiException.
				if (!parts[1].StartsWith("[2]"))
				{
					throw new RobApiException(-1, "GetRoutineArguments(): Unsupported version");
				}
				// Splitting on spaces, commas and braces flattens each argument into ten fields,
				// in this order: ParNo, AltNo, four range numbers, Type, DataType, ListNum and
				// ListLen. Argument i starts at field i*10, so the second argument begins at field
				// 10.
				string[] fields = parts[1].Substring("[2]".Length).Split(new char[4] { ' ', ',', '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < count; i++)
				{
					int offset = i * 10;
					resultItems[i] = new RobArgument
					{
						ParNo = int.Parse(fields[offset]),
						AltNo = int.Parse(fields[offset + 1]),
						Range = new RobPosExt(new RobPos(int.Parse(fields[offset + 2]), int.Parse(fields[offset + 3])), new RobPos(int.Parse(fields[offset + 4]), int.Parse(fields[offset + 5]))),
						Type = (RobRapidObjectType)int.Parse(fields[offset + 6]),
						DataType = fields[offset + 7],
						ListNum = uint.Parse(fields[offset + 8]),
						ListLen = uint.Parse(fields[offset + 9])
					};
				}
				return new EnumResult<RobArgument>
				{
					Items = resultItems,
					More = !allReturned,
					Mark = nextMark
				};
			};
			return CollectionHelper<RobArgument>.GetItems(_conn, "Get", RapidUrlUtils.ModuleUrl(taskName, moduleName), "RoutineArguments", 0u, buildArgs, unpackItems);
		}

		/// <summary>
		/// Maps the list type to its ObjListExt keyword, and an unknown type returns a faulted
		/// task. The symbol URL and keyword are sent as -SymUrl and -Type.
		/// </summary>
		public Task<RobObjectListExtents> GetObjectListExtents(string taskName, string moduleName, string symbolUrl, RobRapidObjectListType type)
		{
			string listType;
			switch (type)
			{
			case RobRapidObjectListType.Statements:
				listType = "Statements";
				break;
			case RobRapidObjectListType.BackwardStatements:
				listType = "BackwardStmts";
				break;
			case RobRapidObjectListType.ErrorStatements:
				listType = "ErrorStmts";
				break;
			case RobRapidObjectListType.UndoStatements:
				listType = "UndoStmts";
				break;
			case RobRapidObjectListType.TypeDecls:
				listType = "TypeDecls";
				break;
			case RobRapidObjectListType.DataDecls:
				listType = "DataDecls";
				break;
			case RobRapidObjectListType.ParameterDecls:
				listType = "ParDecls";
				break;
			case RobRapidObjectListType.RoutineDecls:
				listType = "RtnDecls";
				break;
			case RobRapidObjectListType.Attributes:
				listType = "Attribs";
				break;
			default:
				return TaskUtils.Fail<RobObjectListExtents>(new ArgumentException("type"));
			}
			string propArg = $"-SymUrl {symbolUrl} -Type {listType}";
			return _conn.SendCommand<RobObjectListExtents>("Get", RapidUrlUtils.ModuleUrl(taskName, moduleName), "ObjListExt", propArg, delegate(string s)
			{
				// The reply must start with "[2]" and then hold twelve numbers, read as three
				// begin/end position pairs for Range, FirstObject and LastObject.
				if (!s.StartsWith("[2]"))
				{
					throw new RobApiException(-1, "GetObjectListExtents(): Unsupported version");
				}
				string[] numbers = s.Substring("[2]".Length).Split(new char[4] { ' ', ',', '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
				return new RobObjectListExtents
				{
					Range = new RobPosExt(new RobPos(int.Parse(numbers[0]), int.Parse(numbers[1])), new RobPos(int.Parse(numbers[2]), int.Parse(numbers[3]))),
					FirstObject = new RobPosExt(new RobPos(int.Parse(numbers[4]), int.Parse(numbers[5])), new RobPos(int.Parse(numbers[6]), int.Parse(numbers[7]))),
					LastObject = new RobPosExt(new RobPos(int.Parse(numbers[8]), int.Parse(numbers[9])), new RobPos(int.Parse(numbers[10]), int.Parse(numbers[11])))
				};
			});
		}

		/// <summary>
		/// NotApplicable cannot be set and returns a faulted task. On and Off are sent with the
		/// task name quoted.
		/// </summary>
		public Task SetTaskSelectionState(string taskName, RobTaskSelectionState state)
		{
			if (state == RobTaskSelectionState.NotApplicable)
			{
				return TaskUtils.Fail(new ArgumentException("state"));
			}
			string propArg = "-task \"" + taskName + "\" -state " + ((state == RobTaskSelectionState.On) ? "On" : "Off");
			return _conn.SendCommand("SET", "/RAPID", "TaskPanel", propArg);
		}

		public Task AbortExecutionLevel(string taskName)
		{
			// Sends PP with -RewindLevel 1 to the task URL.
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "PP", "-RewindLevel 1");
		}

		public Task SetProgramPointerToRoutine(string taskName, string routineName)
		{
			// The routine name is appended unquoted after "-ExLev N -Routine".
			string propArg = "-ExLev N -Routine " + routineName;
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "PP", propArg);
		}

		public Task SetProgramPointerToRoutineByUrl(string taskName, string routineUrl)
		{
			// Like SetProgramPointerToRoutine but takes a routine URL, and returns a faulted task
			// when VerifyVersion(5, 8, 0) gives an exception.
			Exception ex = _conn.VerifyVersion(5, 8, 0);
			if (ex != null)
			{
				return TaskUtils.Fail(ex);
			}
			string propArg = "-ExLev N -RoutineURL " + routineUrl;
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "PP", propArg);
		}

		/// <summary>
		/// Requires VerifyVersion(5, 14, 0) to pass and the path to start with "ctrl:". After the
		/// prefix is removed, the path is sent unquoted and without FixVirtualRootPath.
		/// </summary>
		public Task StartRapidSpy(string logFile)
		{
			Exception ex = _conn.VerifyVersion(5, 14, 0);
			if (ex != null)
			{
				return TaskUtils.Fail(ex);
			}
			if (!logFile.StartsWith("ctrl:"))
			{
				return TaskUtils.Fail(new ArgumentException("RobRapid::StartRapidSpy. Only controller path allowed"));
			}
			logFile = logFile.Substring(5);
			return _conn.SendCommand("SET", "/RAPID", "StartRapidSpy", "-FilePath " + logFile);
		}

		public Task StopRapidSpy()
		{
			return _conn.SendCommand("SET", "/RAPID", "StopRapidSpy", "");
		}

		public Task UnloadProgram(string taskName)
		{
			// Sends DeleteProgram to the task URL.
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "DeleteProgram", "");
		}

		public Task<string> GetProgramName(string taskName)
		{
			// The reply text is returned unchanged.
			return _conn.SendCommand<string>("GET", RapidUrlUtils.TaskUrl(taskName), "PrgName", "", (string s) => s);
		}

		/// <summary>
		/// Characters used in RAPID programs has charcode below 255
		/// </summary>
		public Task SetProgramName(string taskName, string programName)
		{
			// A name that fails ValidateRAPIDString is never sent; the method returns a faulted
			// task instead.
			if (!ValidateRAPIDString(programName))
			{
				return TaskUtils.Fail(new ArgumentException("SetProgramName - Illegal charset in program name"));
			}
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "PrgName", programName);
		}

		internal bool ValidateRAPIDString(string str)
		{
			// True when every char is below 'ÿ' (value 255), so 255 and above fail. An empty
			// string passes.
			return str.ToCharArray().All((char c) => c < 'ÿ');
		}

		public Task<RobTaskProperties> GetTaskProperties(string taskName)
		{
			return _conn.SendCommand<RobTaskProperties>("Get", RapidUrlUtils.TaskUrl(taskName), "PgmInfo", "", (string s) => RobTaskProperties.Parse(s));
		}

		/// <summary>
		/// Runs only if VerifyVersion(5, 7, 0) passes. Each page is split on tabs with empty pieces
		/// removed: piece 0 is the header, and each further piece is one breakpoint with Module,
		/// BegPos and EndPos. RoutineName stays unset.
		/// </summary>
		public Task<RobPCP[]> GetAllBreakpoints(string taskName)
		{
			Exception ex = _conn.VerifyVersion(5, 7, 0);
			if (ex != null)
			{
				return TaskUtils.Fail<RobPCP[]>(ex);
			}
			Func<uint, string> buildArgs = (uint mark) => string.Format("-mark {0} -noelts {1} -cc 0", mark, -1);
			Func<string, EnumResult<RobPCP>> unpackItems = delegate(string s)
			{
				string[] parts = s.Split(new char[1] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
				uint[] header = parts[0].Substring("-noelts,all,mark,cc".Length).Split(new char[1] { ',' })
					.Select((string x) => uint.Parse(x))
					.ToArray();
				RobPCP[] breakpoints = new RobPCP[parts.Length - 1];
				for (int i = 1; i < parts.Length; i++)
				{
					Dictionary<string, string> dictionary = Unpack.UnpackProperties(parts[i]);
					breakpoints[i - 1] = new RobPCP
					{
						ModuleName = dictionary["Module"],
						Range = new RobPosExt(Unpack.ParseRobPos(dictionary["BegPos"]), Unpack.ParseRobPos(dictionary["EndPos"]))
					};
				}
				// The mark is used as returned, and More holds while the all value is 0, as in
				// GetTaskPanel.
				return new EnumResult<RobPCP>
				{
					Items = breakpoints,
					Mark = header[2],
					More = (header[1] == 0)
				};
			};
			return CollectionHelper<RobPCP>.GetItems(_conn, "GET", RapidUrlUtils.TaskUrl(taskName), "BreakpointList", 0u, buildArgs, unpackItems);
		}

		public Task ClearAllBreakpoints(string taskName)
		{
			Exception ex = _conn.VerifyVersion(5, 7, 0);
			if (ex != null)
			{
				return TaskUtils.Fail(ex);
			}
			// Clears every breakpoint in the task with the -smt_clear_all flag on the
			// SetBreakpoint sub-resource.
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "SetBreakpoint", "-smt_clear_all 1");
		}

		/// <summary>
		/// Sets a breakpoint at a position and returns the range given by the reply's BegPos and
		/// EndPos.
		/// </summary>
		public Task<RobPosExt> SetBreakpoint(string taskName, string moduleName, RobPos pos)
		{
			Exception ex = _conn.VerifyVersion(5, 7, 0);
			if (ex != null)
			{
				return TaskUtils.Fail<RobPosExt>(ex);
			}
			string propArg = $"-smt_breakp_set 1  -smt_modnam {moduleName}  -breakp_line {pos.Line}  -breakp_column {pos.Column}";
			return _conn.SendCommand<RobPosExt>("SET", RapidUrlUtils.TaskUrl(taskName), "SetBreakpoint", propArg, (string s) => UnpackSetBreakpoint(s));
		}

		private RobPosExt UnpackSetBreakpoint(string s)
		{
			Dictionary<string, string> dictionary = Unpack.UnpackProperties(s);
			return new RobPosExt(Unpack.ParseRobPos(dictionary["BegPos"]), Unpack.ParseRobPos(dictionary["EndPos"]));
		}

		/// <summary>
		/// Sends the same set command as SetBreakpoint through TrySendCommand, so the status can be
		/// inspected, and a negative status throws. When the status equals SYS_CTRL_S_NO_CHANGE,
		/// the set changed nothing and ClearBreakpoint is awaited for the same position. The range
		/// from the set reply is returned in both cases.
		/// </summary>
		public async Task<RobPosExt> ToggleBreakpoint(string taskName, string moduleName, RobPos pos)
		{
			Exception ex = _conn.VerifyVersion(5, 7, 0);
			if (ex != null)
			{
				throw ex;
			}
			RobPosExt robPosExt;
			string propArg = $"-smt_breakp_set 1  -smt_modnam {moduleName}  -breakp_line {pos.Line}  -breakp_column {pos.Column}";
			RobApiResult robApiResult = await _conn.TrySendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "SetBreakpoint", propArg);
			if (robApiResult.Status < 0)
			{
				throw new RobApiException(robApiResult, "ToggleBreakpoint");
			}
			robPosExt = UnpackSetBreakpoint(robApiResult.Data);
			if (robApiResult.Status == (int)RobHResult.SYS_CTRL_S_NO_CHANGE)
			{
				await ClearBreakpoint(taskName, moduleName, pos);
			}
			return robPosExt;
		}

		/// <summary>
		/// Uses the SetBreakpoint sub-resource with the same module and position options but
		/// without "-smt_breakp_set 1".
		/// </summary>
		public Task ClearBreakpoint(string taskName, string moduleName, RobPos pos)
		{
			Exception ex = _conn.VerifyVersion(5, 7, 0);
			if (ex != null)
			{
				return TaskUtils.Fail(ex);
			}
			string propArg = $"-smt_modnam {moduleName}  -breakp_line {pos.Line}  -breakp_column {pos.Column}";
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "SetBreakpoint", propArg);
		}

		/// <summary>
		/// Runs only if VerifyVersion(5, 7, 0) passes. The frame number goes into -SFrame, and the
		/// reply is decoded by UnpackActivationRecord.
		/// </summary>
		public Task<RobActivationRecord> GetActivationRecord(string taskName, int stackFrame)
		{
			Exception ex = _conn.VerifyVersion(5, 7, 0);
			if (ex != null)
			{
				return TaskUtils.Fail<RobActivationRecord>(ex);
			}
			string propArg = $"-SFrame {stackFrame}";
			return _conn.SendCommand<RobActivationRecord>("GET", RapidUrlUtils.TaskUrl(taskName), "ActivationRecord", propArg, UnpackActivationRecord, RobHResult.SYS_CTRL_E_INVALIDARG);
		}

		public Task<RobExecutionType> GetExecutionType(string taskName)
		{
			// Maps the reply's Type property. An unknown value throws ArgumentException, and a
			// missing Type throws from the indexer.
			return _conn.SendCommand<RobExecutionType>("GET", RapidUrlUtils.TaskUrl(taskName), "PPType", "", delegate(string s)
			{
				Dictionary<string, string> dictionary = Unpack.UnpackProperties(s);
				switch (dictionary["Type"])
				{
				case "None":
					return RobExecutionType.None;
				case "Normal":
					return RobExecutionType.Normal;
				case "Inter":
					return RobExecutionType.Interrupt;
				case "ExInter":
					return RobExecutionType.ExternalInterrupt;
				case "UsRout":
					return RobExecutionType.UserRoutine;
				case "EvRout":
					return RobExecutionType.EventRoutine;
				default:
					throw new ArgumentException("Unknown execution type: " + s);
				}
			});
		}

		/// <summary>
		/// Requires BegPos, EndPos, Routine, Level and StackU, and a missing key throws
		/// KeyNotFoundException. Level is converted by UnpackExecutionLevel.
		/// </summary>
		private RobActivationRecord UnpackActivationRecord(string s)
		{
			Dictionary<string, string> dictionary = Unpack.UnpackProperties(s);
			RobActivationRecord robActivationRecord = new RobActivationRecord();
			robActivationRecord.PCP = new RobPosExt(Unpack.ParseRobPos(dictionary["BegPos"]), Unpack.ParseRobPos(dictionary["EndPos"]));
			robActivationRecord.RoutineUrl = dictionary["Routine"];
			robActivationRecord.ExecutionLevel = UnpackExecutionLevel(dictionary["Level"]);
			robActivationRecord.StackUrl = dictionary["StackU"];
			return robActivationRecord;
		}

		/// <summary>
		/// Case-insensitive; shared by activation records and UI instruction events, and throws
		/// ArgumentException for any other word.
		/// </summary>
		private RobExecutionLevel UnpackExecutionLevel(string s)
		{
			switch (s.ToLowerInvariant())
			{
			case "normal":
				return RobExecutionLevel.Normal;
			case "trap":
				return RobExecutionLevel.Trap;
			case "user":
				return RobExecutionLevel.User;
			case "none":
				return RobExecutionLevel.None;
			default:
				throw new ArgumentException();
			}
		}

		public Task<string> GetRobTargetString(string taskName, string tool, string wobj)
		{
			Exception ex = _conn.VerifyVersion(5, 8, 0);
			if (ex != null)
			{
				return TaskUtils.Fail<string>(ex);
			}
			string propArg = $"-Tool {tool} -Wobj {wobj}";
			// Runs only if VerifyVersion(5, 8, 0) passes, and returns the Target property text
			// unparsed.
			return _conn.SendCommand<string>("Get", RapidUrlUtils.TaskUrl(taskName), "RobTarget", propArg, (string s) => Unpack.UnpackProperties(s)["Target"]);
		}

		public Task<RobTarget> GetRobTarget(string taskName, string tool, string wobj)
		{
			Exception ex = _conn.VerifyVersion(5, 8, 0);
			if (ex != null)
			{
				return TaskUtils.Fail<RobTarget>(ex);
			}
			string propArg = $"-Tool {tool} -Wobj {wobj}";
			// Same request as GetRobTargetString, with the Target text parsed by
			// Unpack.ParseTarget.
			return _conn.SendCommand<RobTarget>("Get", RapidUrlUtils.TaskUrl(taskName), "RobTarget", propArg, (string s) => Unpack.ParseTarget(Unpack.UnpackProperties(s)["Target"], true));
		}

		public Task<string> GetJointTargetString(string taskName)
		{
			Exception ex = _conn.VerifyVersion(5, 8, 0);
			if (ex != null)
			{
				return TaskUtils.Fail<string>(ex);
			}
			// Runs only if VerifyVersion(5, 8, 0) passes, and returns the JointTarget reply's
			// Target property text.
			return _conn.SendCommand<string>("Get", RapidUrlUtils.TaskUrl(taskName), "JointTarget", "", (string s) => Unpack.UnpackProperties(s)["Target"]);
		}

		/// <summary>
		/// Example path: "T_ROB1/MainModule/tRobotHeadType.iWearCount"
		/// </summary>
		public Task<string> ReadRapidData(string url)
		{
			return TaskUtils.Run<string>(delegate(TaskCompletionSource<string> tcs, List<Action> actionsAfterResult)
			{
				// A null from ReadRapidDataCore completes the task with null rather than faulting
				// it.
				tcs.SetResult(ReadRapidDataCore(url));
			});
		}

		/// <summary>
		/// Reads a value; when the reply is bracketed or too large, the value is rebuilt from its
		/// elements through recursive calls. A negative status other than buffer overflow returns
		/// null, which also ends the element loop of the calling level.
		/// </summary>
		private string ReadRapidDataCore(string url)
		{
			RobApiResult robApiResult = _conn.TrySendCommandOnCurrentThread("Get", url, "Value", "");
			string bracketValue = null;
			// A reply starting with "[" is set aside and treated as an overflow, so its elements
			// are read one by one. The set-aside text is returned only when no element can be
			// read.
			if (robApiResult.Data.StartsWith("["))
			{
				bracketValue = robApiResult.Data;
				robApiResult = new RobApiResult(RobHResult.SYS_CTRL_E_BUFFER_OVERFLOW, "");
			}
			if (robApiResult.Status >= 0)
			{
				return robApiResult.Data;
			}
			if (robApiResult.Status != unchecked((int)RobHResult.SYS_CTRL_E_BUFFER_OVERFLOW))
			{
				return null;
			}
			// Each level adds one index to the URL: "a" becomes "a{" and then "a{1}", "a{2}"; an
			// element "a{1}" becomes "a{1," so its items are "a{1,1}", "a{1,2}".
			if (url.EndsWith("}"))
			{
				url = url.Substring(0, url.Length - 1) + ",";
			}
			else
			{
				url += "{";
			}
			// Indexes start at 1 and rise until a read returns null. The values are joined as
			// "[v1,v2,...]".
			int index = 1;
			StringBuilder stringBuilder = new StringBuilder();
			while (true)
			{
				string element = ReadRapidDataCore(url + index + "}");
				if (element == null)
				{
					break;
				}
				if (stringBuilder.Length == 0)
				{
					stringBuilder.Append('[');
				}
				else
				{
					stringBuilder.Append(',');
				}
				stringBuilder.Append(element);
				index++;
			}
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append(']');
			}
			else
			{
				// With no elements read, this returns the set-aside bracketed text, or null when
				// the first reply was a plain overflow.
				return bracketValue;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The path is quoted and sent as given, without removing "ctrl:" or calling
		/// FixVirtualRootPath. -Local is always added, -Replace only in Replace mode, and -Unload
		/// when unloadAtLoad is set.
		/// </summary>
		public Task LoadProgramFromController(string taskName, string controllerFilePath, RobRapidLoadMode loadMode, bool unloadAtLoad)
		{
			string propArg = "-FilePath \"" + controllerFilePath + "\" -Local";
			if (loadMode == RobRapidLoadMode.Replace)
			{
				propArg += " -Replace";
			}
			if (unloadAtLoad)
			{
				propArg += " -Unload";
			}
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "LoadProgram", propArg, 360000);
		}

		public Task LoadS4ProgramFromController(string taskName, string controllerFilePath)
		{
			// The path is quoted and sent as given, with no prefix handling.
			string propArg = "-File \"" + controllerFilePath + "\"";
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "LoadS4Prg", propArg);
		}

		/// <summary>
		/// Strips "ctrl:" and rewrites the virtual root, as module loading does, before quoting the
		/// path.
		/// </summary>
		public Task SaveProgramToController(string taskName, string controllerFilePath)
		{
			if (controllerFilePath.StartsWith("ctrl:"))
			{
				controllerFilePath = controllerFilePath.Substring(5);
			}
			controllerFilePath = FileUtils.FixVirtualRootPath(_conn, controllerFilePath);
			string propArg = "-FilePath \"" + controllerFilePath + "\"";
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "SaveProgram", propArg);
		}

		public Task SaveModuleToController(string taskName, string moduleName, string controllerFilePath)
		{
			if (controllerFilePath.StartsWith("ctrl:"))
			{
				controllerFilePath = controllerFilePath.Substring(5);
			}
			controllerFilePath = FileUtils.FixVirtualRootPath(_conn, controllerFilePath);
			// The path is quoted, but the module name follows -Name unquoted.
			string propArg = "-File \"" + controllerFilePath + "\" -Name " + moduleName;
			return _conn.SendCommand("SET", RapidUrlUtils.TaskUrl(taskName), "SaveModule", propArg);
		}

		/// <summary>
		/// Lists the children of /RAPID/&lt;task&gt;. A child of type SysMod or DynSysMod is marked
		/// as a system module.
		/// </summary>
		public async Task<RobModuleInfo[]> GetModules(string task)
		{
			return (await _conn.ControllerRobApi1.GetChildren("/RAPID/" + task).ConfigureAwait(continueOnCapturedContext: false)).Select((RobObjectInfo obj) => new RobModuleInfo
			{
				Name = obj.Name,
				IsSystemModule = (obj.Type == "SysMod" || obj.Type == "DynSysMod")
			}).ToArray();
		}

		/// <summary>
		/// Only type RapidTaskNM is marked as a motion task, although RapidTaskNNonM is also
		/// Normal. An unknown child type throws from ParseTaskType inside the projection and faults
		/// the whole call.
		/// </summary>
		public async Task<RobTaskInfo[]> GetTasks()
		{
			return (await _conn.ControllerRobApi1.GetChildren("/RAPID").ConfigureAwait(continueOnCapturedContext: false)).Select((RobObjectInfo obj) => new RobTaskInfo
			{
				Name = obj.Name,
				Type = ParseTaskType(obj.Type),
				IsMotionTask = (obj.Type == "RapidTaskNM")
			}).ToArray();
		}

		private static RobTaskType ParseTaskType(string taskType)
		{
			switch (taskType)
			{
			case "RapidTaskNM":
			case "RapidTaskNNonM":
				return RobTaskType.Normal;
			case "RapidTaskS":
				return RobTaskType.Static;
			case "RapidTaskSS":
				return RobTaskType.SemiStatic;
			default:
				throw new ArgumentException("taskType");
			}
		}

		public Task<bool> IsEnablingDeviceRequired()
		{
			// Asks through the RWS connection when there is one. Without an RwsConnection the
			// null-conditional chain yields null, and the method returns a completed task with
			// true.
			return _conn.RwsConnection?.Rapid.IsEnablingDeviceRequired() ?? Task.FromResult(result: true);
		}
	}
}
