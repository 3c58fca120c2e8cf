/*
 * Turns symbol records from a robot controller into typed RobSymbol objects, and holds related
 * program-object data. Each concrete symbol kind has two static Parse overloads. One reads a flat
 * string array by position and advances a shared ref index, so the caller can go straight on to
 * the next record in the same array. The other reads named fields from an IRwsResponseItem, where
 * field order does not matter. The version argument changes the positional layout only for
 * persistents, variables, modules and tasks. A comparer identifies symbols by Url, and
 * RobRapidObjectChildrenData keeps a static table of child names for each object type.
 */
using System;
using System.Collections.Generic;
namespace RobotStudio.Services.RobApi
{
	/// <summary>
	/// Identity is the Url alone, compared ordinally and ignoring case, so "A/B" and "a/b" are the
	/// same key in a set or dictionary built with this comparer; every other field is ignored.
	/// </summary>
	public class RobSymbolEqualityComparer : IEqualityComparer<RobSymbol>
	{
		public bool Equals(RobSymbol x, RobSymbol y)
		{
			return StringComparer.OrdinalIgnoreCase.Equals(x.Url, y.Url);
		}
		/// <summary>
		/// Uses the same case-insensitive comparer as Equals, so symbols that compare equal also
		/// hash alike; that comparer throws ArgumentNullException for a null Url.
		/// </summary>
		public int GetHashCode(RobSymbol obj)
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Url);
		}
	}
	/// <summary>
	/// Shared base for functions, traps and procedures; each subclass's Parse fills NumParameters
	/// and ClassificationKey.
	/// </summary>
	public abstract class RobSymbolRoutine : RobSymbol, IRobSymbolWithLocal
	{
		public bool Local { get; set; }
		public int NumParameters;
		public RobClassificationKey ClassificationKey;
	}
	public class RobSymbolFunction : RobSymbolRoutine, IRobSymbolWithDataType
	{
		public string DataType { get; set; }
		public bool Linked;
		public string TypeUrl;
		/// <summary>
		/// Positional layout: named, linked, local, type url, data type, parameter count,
		/// classification key, then one slot that is skipped. A flag is false only for the exact
		/// text "0", so "1", "" or "true" all give true. The version argument is not used here.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolFunction robSymbolFunction = new RobSymbolFunction();
			robSymbolFunction.Named = (parts[idx++] != "0");
			robSymbolFunction.Linked = (parts[idx++] != "0");
			robSymbolFunction.Local = (parts[idx++] != "0");
			robSymbolFunction.TypeUrl = parts[idx++];
			robSymbolFunction.DataType = parts[idx++];
			// int.Parse throws FormatException on non-numeric text; by then idx has already moved
			// past this slot, because the ref index is advanced as each element is read.
			robSymbolFunction.NumParameters = int.Parse(parts[idx++]);
			// The integer is cast to the enum without a range check, so an unknown key becomes an
			// unnamed enum value rather than an error.
			robSymbolFunction.ClassificationKey = (RobClassificationKey)int.Parse(parts[idx++]);
			// Steps over the trailing slot without reading it, so that on return idx points at the
			// first field of the next record.
			idx++;
			return robSymbolFunction;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolFunction
			{
				Named = RwsHelper.IsTrue(item["named"]),
				Linked = RwsHelper.IsTrue(item["linked"]),
				Local = RwsHelper.IsTrue(item["local"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				NumParameters = int.Parse(item["npar"]),
				ClassificationKey = (RobClassificationKey)int.Parse(item["key"])
			};
		}
	}
	public class RobSymbolTrap : RobSymbolRoutine
	{
		/// <summary>
		/// A trap takes no parameters, so NumParameters is fixed at 0. The layout is only named,
		/// local, classification key and one skipped trailing slot, and the version is not used.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolTrap robSymbolTrap = new RobSymbolTrap
			{
				NumParameters = 0
			};
			robSymbolTrap.Named = (parts[idx++] != "0");
			robSymbolTrap.Local = (parts[idx++] != "0");
			robSymbolTrap.ClassificationKey = (RobClassificationKey)int.Parse(parts[idx++]);
			idx++;
			return robSymbolTrap;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolTrap
			{
				NumParameters = 0,
				Named = RwsHelper.IsTrue(item["named"]),
				Local = RwsHelper.IsTrue(item["local"]),
				ClassificationKey = (RobClassificationKey)int.Parse(item["key"])
			};
		}
	}
	public class RobSymbolProcedure : RobSymbolRoutine
	{
		/// <summary>
		/// The function layout without linked, type url and data type: named, local, parameter
		/// count, key, then one skipped slot.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolProcedure robSymbolProcedure = new RobSymbolProcedure();
			robSymbolProcedure.Named = (parts[idx++] != "0");
			robSymbolProcedure.Local = (parts[idx++] != "0");
			robSymbolProcedure.NumParameters = int.Parse(parts[idx++]);
			robSymbolProcedure.ClassificationKey = (RobClassificationKey)int.Parse(parts[idx++]);
			idx++;
			return robSymbolProcedure;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolProcedure
			{
				Named = RwsHelper.IsTrue(item["named"]),
				Local = RwsHelper.IsTrue(item["local"]),
				NumParameters = int.Parse(item["npar"]),
				ClassificationKey = (RobClassificationKey)int.Parse(item["key"])
			};
		}
	}
	public class RobSymbolParameter : RobSymbol, IRobSymbolWithDataType
	{
		public string DataType { get; set; }
		public string TypeUrl;
		public bool Required;
		public RobSymbolTransferMode Mode;
		public int NumDimensions;
		public int ParameterNum;
		public int AltParameterNum;
		/// <summary>
		/// Layout of ten slots: named, a skipped slot, type url, data type, required flag, transfer
		/// mode, dimension count, parameter number, alternative parameter number, and a skipped
		/// trailing slot.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolParameter robSymbolParameter = new RobSymbolParameter
			{
				Named = (parts[idx++] != "0")
			};
			idx++;
			robSymbolParameter.TypeUrl = parts[idx++];
			robSymbolParameter.DataType = parts[idx++];
			robSymbolParameter.Required = (parts[idx++] != "0");
			// The positional form casts the mode integer directly, while the keyed form passes the
			// text to RobSymbol.ParseTransferMode.
			robSymbolParameter.Mode = (RobSymbolTransferMode)int.Parse(parts[idx++]);
			robSymbolParameter.NumDimensions = int.Parse(parts[idx++]);
			robSymbolParameter.ParameterNum = int.Parse(parts[idx++]);
			robSymbolParameter.AltParameterNum = int.Parse(parts[idx++]);
			idx++;
			return robSymbolParameter;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolParameter
			{
				Named = RwsHelper.IsTrue(item["named"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				Required = RwsHelper.IsTrue(item["required"]),
				Mode = RobSymbol.ParseTransferMode(item["mode"]),
				NumDimensions = int.Parse(item["ndim"]),
				ParameterNum = int.Parse(item["parnum"]),
				AltParameterNum = int.Parse(item["altnum"])
			};
		}
	}
	/// <summary>
	/// Common base for constants, persistents and variables; Dimensions holds one value per
	/// dimension and has length zero when the dimension count is 0.
	/// </summary>
	public class RobSymbolDataDeclaration : RobSymbol, IRobSymbolWithDataType, IRobSymbolWithLocal
	{
		public bool Local { get; set; }
		public string DataType { get; set; }
		public string TypeUrl;
		public int[] Dimensions;
	}
	public class RobSymbolConstant : RobSymbolDataDeclaration
	{
		/// <summary>
		/// Layout: named, a skipped slot, local, type url, data type, dimension count, two skipped
		/// slots, then one value per dimension. For example, a count of "2" followed by the two
		/// skipped slots and then "3" and "4" gives Dimensions {3, 4} and leaves idx just past the
		/// "4". No trailing slot follows.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolConstant robSymbolConstant = new RobSymbolConstant();
			robSymbolConstant.Named = (parts[idx++] != "0");
			idx++;
			robSymbolConstant.Local = (parts[idx++] != "0");
			robSymbolConstant.TypeUrl = parts[idx++];
			robSymbolConstant.DataType = parts[idx++];
			// The array is sized here, before the skipped slots, so the loop below knows how many
			// dimension values follow them.
			robSymbolConstant.Dimensions = new int[int.Parse(parts[idx++])];
			idx++;
			idx++;
			for (int i = 0; i < robSymbolConstant.Dimensions.Length; i++)
			{
				robSymbolConstant.Dimensions[i] = int.Parse(parts[idx++]);
			}
			return robSymbolConstant;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			RobSymbolConstant robSymbolConstant = new RobSymbolConstant
			{
				Named = RwsHelper.IsTrue(item["named"]),
				Local = RwsHelper.IsTrue(item["local"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				Dimensions = new int[int.Parse(item["ndim"])]
			};
			// ndim fixes the array length and dim supplies space-separated values: ndim "2" with
			// dim "3 4" gives {3, 4}. Fewer entries than ndim throws IndexOutOfRangeException, and
			// extra entries are ignored. A doubled space yields an empty entry that int.Parse
			// rejects.
			string[] dims = item["dim"].Split(new char[]
			{
				' '
			});
			for (int i = 0; i < robSymbolConstant.Dimensions.Length; i++)
			{
				robSymbolConstant.Dimensions[i] = int.Parse(dims[i]);
			}
			return robSymbolConstant;
		}
	}
	public class RobSymbolPersistent : RobSymbolDataDeclaration
	{
		public bool TaskPers;
		public bool ReadOnly;
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolPersistent robSymbolPersistent = new RobSymbolPersistent();
			robSymbolPersistent.Named = (parts[idx++] != "0");
			idx++;
			robSymbolPersistent.Local = (parts[idx++] != "0");
			// TaskPers exists in the positional layout only from version 1 on; for version 0 it
			// stays false and every later field sits one slot earlier.
			if (version >= 1)
			{
				robSymbolPersistent.TaskPers = (parts[idx++] != "0");
			}
			robSymbolPersistent.TypeUrl = parts[idx++];
			robSymbolPersistent.DataType = parts[idx++];
			robSymbolPersistent.Dimensions = new int[int.Parse(parts[idx++])];
			// Unlike constants, persistents carry a read-only flag between the dimension count and
			// the two skipped slots.
			robSymbolPersistent.ReadOnly = (parts[idx++] != "0");
			idx++;
			idx++;
			for (int i = 0; i < robSymbolPersistent.Dimensions.Length; i++)
			{
				robSymbolPersistent.Dimensions[i] = int.Parse(parts[idx++]);
			}
			return robSymbolPersistent;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			RobSymbolPersistent robSymbolPersistent = new RobSymbolPersistent
			{
				Named = RwsHelper.IsTrue(item["named"]),
				Local = RwsHelper.IsTrue(item["local"]),
				TaskPers = RwsHelper.IsTrue(item["taskpers"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				Dimensions = new int[int.Parse(item["ndim"])],
				ReadOnly = RwsHelper.IsTrue(item["rdonly"])
			};
			// Same dimension handling as the constant's keyed Parse, sized by ndim and filled from
			// the space-separated dim.
			string[] dims = item["dim"].Split(new char[]
			{
				' '
			});
			for (int i = 0; i < robSymbolPersistent.Dimensions.Length; i++)
			{
				robSymbolPersistent.Dimensions[i] = int.Parse(dims[i]);
			}
			return robSymbolPersistent;
		}
	}
	public class RobSymbolVariable : RobSymbolDataDeclaration
	{
		public bool ReadOnly;
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolVariable robSymbolVariable = new RobSymbolVariable();
			robSymbolVariable.Named = (parts[idx++] != "0");
			idx++;
			robSymbolVariable.Local = (parts[idx++] != "0");
			robSymbolVariable.TypeUrl = parts[idx++];
			robSymbolVariable.DataType = parts[idx++];
			robSymbolVariable.Dimensions = new int[int.Parse(parts[idx++])];
			// Read-only flag in the same position as for persistents, before the two skipped
			// slots.
			robSymbolVariable.ReadOnly = (parts[idx++] != "0");
			idx++;
			idx++;
			for (int i = 0; i < robSymbolVariable.Dimensions.Length; i++)
			{
				robSymbolVariable.Dimensions[i] = int.Parse(parts[idx++]);
			}
			// From version 2 on, one more slot follows the dimension values and is skipped so that
			// idx lands on the next record; versions 0 and 1 have no such slot.
			if (version > 1)
			{
				idx++;
			}
			return robSymbolVariable;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			RobSymbolVariable robSymbolVariable = new RobSymbolVariable
			{
				Named = RwsHelper.IsTrue(item["named"]),
				Local = RwsHelper.IsTrue(item["local"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				Dimensions = new int[int.Parse(item["ndim"])],
				ReadOnly = RwsHelper.IsTrue(item["rdonly"])
			};
			// Same dimension handling as for constants: the length comes from ndim and the values
			// from the space-separated dim.
			string[] dims = item["dim"].Split(new char[]
			{
				' '
			});
			for (int i = 0; i < robSymbolVariable.Dimensions.Length; i++)
			{
				robSymbolVariable.Dimensions[i] = int.Parse(dims[i]);
			}
			return robSymbolVariable;
		}
	}
	public abstract class RobSymbolDataType : RobSymbol
	{
		public RobSymbolValueType ValueType;
		public RobClassificationKey ClassificationKey;
	}
	public class RobSymbolAtomic : RobSymbolDataType, IRobSymbolWithDataType
	{
		public string DataType { get; set; }
		public string TypeUrl;
		/// <summary>
		/// Layout: named, a skipped slot, value type, type url, data type, two skipped slots,
		/// classification key. The key is the last field read and nothing after it is skipped,
		/// unlike the routine symbols.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolAtomic robSymbolAtomic = new RobSymbolAtomic();
			robSymbolAtomic.Named = (parts[idx++] != "0");
			idx++;
			robSymbolAtomic.ValueType = (RobSymbolValueType)int.Parse(parts[idx++]);
			robSymbolAtomic.TypeUrl = parts[idx++];
			robSymbolAtomic.DataType = parts[idx++];
			idx++;
			idx++;
			robSymbolAtomic.ClassificationKey = (RobClassificationKey)int.Parse(parts[idx++]);
			return robSymbolAtomic;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			// ValueType goes through RobSymbol.ParseValueType here, while the positional form
			// casts an integer directly.
			return new RobSymbolAtomic
			{
				Named = RwsHelper.IsTrue(item["named"]),
				ValueType = RobSymbol.ParseValueType(item["valtyp"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				ClassificationKey = (RobClassificationKey)int.Parse(item["key"])
			};
		}
	}
	public class RobSymbolRecord : RobSymbolDataType, IRobSymbolWithLocal
	{
		public bool Local { get; set; }
		public int NumComponents;
		/// <summary>
		/// Layout: named, local, a skipped slot, value type, component count, two skipped slots,
		/// key; no trailing slot is skipped.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolRecord robSymbolRecord = new RobSymbolRecord
			{
				Named = (parts[idx++] != "0"),
				Local = (parts[idx++] != "0")
			};
			idx++;
			robSymbolRecord.ValueType = (RobSymbolValueType)int.Parse(parts[idx++]);
			robSymbolRecord.NumComponents = int.Parse(parts[idx++]);
			idx++;
			idx++;
			robSymbolRecord.ClassificationKey = (RobClassificationKey)int.Parse(parts[idx++]);
			return robSymbolRecord;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolRecord
			{
				Named = RwsHelper.IsTrue(item["named"]),
				Local = RwsHelper.IsTrue(item["local"]),
				ValueType = RobSymbol.ParseValueType(item["valtyp"]),
				NumComponents = int.Parse(item["ncom"]),
				ClassificationKey = (RobClassificationKey)int.Parse(item["key"])
			};
		}
	}
	public class RobSymbolRecordComponent : RobSymbol, IRobSymbolWithDataType
	{
		public string DataType { get; set; }
		public string TypeUrl;
		public int ComponentNum;
		/// <summary>
		/// Layout: named, a skipped slot, type url, data type, component number, one skipped
		/// trailing slot.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolRecordComponent robSymbolRecordComponent = new RobSymbolRecordComponent();
			robSymbolRecordComponent.Named = (parts[idx++] != "0");
			idx++;
			robSymbolRecordComponent.TypeUrl = parts[idx++];
			robSymbolRecordComponent.DataType = parts[idx++];
			robSymbolRecordComponent.ComponentNum = int.Parse(parts[idx++]);
			idx++;
			return robSymbolRecordComponent;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolRecordComponent
			{
				Named = RwsHelper.IsTrue(item["named"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				ComponentNum = int.Parse(item["comnum"])
			};
		}
	}
	public class RobSymbolAlias : RobSymbolDataType, IRobSymbolWithDataType, IRobSymbolWithLocal
	{
		public bool Local { get; set; }
		public string DataType { get; set; }
		public string TypeUrl;
		/// <summary>
		/// Layout: named, a skipped slot, local, type url, data type, two skipped slots, key; like
		/// atomics and records, nothing follows the key.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolAlias robSymbolAlias = new RobSymbolAlias();
			robSymbolAlias.Named = (parts[idx++] != "0");
			idx++;
			robSymbolAlias.Local = (parts[idx++] != "0");
			robSymbolAlias.TypeUrl = parts[idx++];
			robSymbolAlias.DataType = parts[idx++];
			idx++;
			idx++;
			robSymbolAlias.ClassificationKey = (RobClassificationKey)int.Parse(parts[idx++]);
			return robSymbolAlias;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolAlias
			{
				Named = RwsHelper.IsTrue(item["named"]),
				Local = RwsHelper.IsTrue(item["local"]),
				TypeUrl = item["typurl"],
				DataType = item["dattyp"],
				ClassificationKey = (RobClassificationKey)int.Parse(item["key"])
			};
		}
	}
	public class RobSymbolModule : RobSymbol
	{
		public bool SystemModule;
		public bool Encoded;
		public bool NoView;
		public bool NoStepIn;
		public bool ViewOnly;
		public bool ReadOnly;
		public bool Changed;
		/// <summary>
		/// Seven flags are read in order, then two slots are skipped, then Changed is read. Version
		/// 0 records carry one extra slot before the final skipped one, so a record spans 12 slots
		/// in version 0 and 11 in later versions.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolModule robSymbolModule = new RobSymbolModule
			{
				Named = (parts[idx++] != "0"),
				SystemModule = (parts[idx++] != "0"),
				Encoded = (parts[idx++] != "0"),
				NoView = (parts[idx++] != "0"),
				NoStepIn = (parts[idx++] != "0"),
				ViewOnly = (parts[idx++] != "0"),
				ReadOnly = (parts[idx++] != "0")
			};
			idx++;
			idx++;
			robSymbolModule.Changed = (parts[idx++] != "0");
			if (version < 1)
			{
				idx++;
			}
			idx++;
			return robSymbolModule;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolModule
			{
				Named = RwsHelper.IsTrue(item["named"]),
				SystemModule = RwsHelper.IsTrue(item["sysmod"]),
				Encoded = RwsHelper.IsTrue(item["encode"]),
				NoView = RwsHelper.IsTrue(item["noview"]),
				NoStepIn = RwsHelper.IsTrue(item["nostepin"]),
				ViewOnly = RwsHelper.IsTrue(item["viewonly"]),
				ReadOnly = RwsHelper.IsTrue(item["rdonly"]),
				Changed = RwsHelper.IsTrue(item["changed"])
			};
		}
	}
	public class RobSymbolTask : RobSymbol
	{
		/// <summary>
		/// Only the named flag is read. Version 0 records carry three extra slots, so a record
		/// spans 5 slots in version 0 and 2 in later versions.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			RobSymbolTask robSymbolTask = new RobSymbolTask();
			robSymbolTask.Named = (parts[idx++] != "0");
			if (version < 1)
			{
				idx += 3;
			}
			idx++;
			return robSymbolTask;
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolTask
			{
				Named = RwsHelper.IsTrue(item["named"])
			};
		}
	}
	public class RobSymbolLabel : RobSymbol
	{
		/// <summary>
		/// A label occupies a single slot, the named flag, with nothing skipped after it.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			return new RobSymbolLabel
			{
				Named = (parts[idx++] != "0")
			};
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolLabel
			{
				Named = RwsHelper.IsTrue(item["named"])
			};
		}
	}
	public class RobSymbolFor : RobSymbol
	{
		/// <summary>
		/// Like a label: one slot and no trailing skip.
		/// </summary>
		internal static RobSymbol Parse(string[] parts, ref int idx, int version)
		{
			return new RobSymbolFor
			{
				Named = (parts[idx++] != "0")
			};
		}
		internal static RobSymbol Parse(IRwsResponseItem item)
		{
			return new RobSymbolFor
			{
				Named = RwsHelper.IsTrue(item["named"])
			};
		}
	}
	public class RobRapidObject
	{
		public RobPosExt Range;
		public RobRapidObjectType Type;
		public string DataType;
		public uint ListNum;
		public uint ListLen;
		public RobExpressionType ExpressionType;
	}
	public class RobArgument
	{
		public int ParNo;
		public int AltNo;
		public RobPosExt Range;
		public RobRapidObjectType Type;
		public string DataType;
		public uint ListNum;
		public uint ListLen;
	}
	public class RobRapidObjectChildrenData
	{
		/// <summary>
		/// Filled once by the static constructor before the class is first used; maps each listed
		/// object type to the ordered names of its children. Types not listed have no entry.
		/// </summary>
		internal static Dictionary<RobRapidObjectType, string[]> Names;
		public RobRapidObjectType Type;
		/// <summary>
		/// Each instance gets its own empty dictionary, so extents added for one object are never
		/// shared with another.
		/// </summary>
		public Dictionary<string, RobPosExt> Extents = new Dictionary<string, RobPosExt>();
		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each type may appear only once here; a
		/// duplicate would make the static constructor fail and every later use of the class throw
		/// TypeInitializationException.
		/// </summary>
		static RobRapidObjectChildrenData()
		{
			RobRapidObjectChildrenData.Names = new Dictionary<RobRapidObjectType, string[]>();
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.Module, new string[]
			{
				"nam",
				"sys",
				"nsi",
				"vo",
				"ro",
				"tdns",
				"ddns",
				"rdns",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ConstantDeclaration, new string[]
			{
				"local",
				"typ",
				"nam",
				"dexps",
				"exp"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.VariableDeclaration, new string[]
			{
				"local",
				"typ",
				"nam",
				"dexps",
				"exp"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.PersistentDeclaration, new string[]
			{
				"local",
				"typ",
				"nam",
				"dexps",
				"exp"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.FunctionDeclaration, new string[]
			{
				"local",
				"typ",
				"nam",
				"pdns",
				"ddns",
				"smts",
				"esmts",
				"usmts",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ProcedureDeclaration, new string[]
			{
				"local",
				"nam",
				"pdns",
				"ddns",
				"smts",
				"bsmts",
				"esmts",
				"usmts",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.TrapDeclaration, new string[]
			{
				"local",
				"name",
				"ddns",
				"smts",
				"esmts",
				"usmts",
				"end"
			});
			// Required and alternative parameters use the same six child names in the same order.
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.RequiredParameter, new string[]
			{
				"var",
				"pers",
				"inout",
				"typ",
				"nam",
				"dim"
			});
			// An optional parameter has the single child name pdns, the same name the routine
			// declarations use.
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.OptionalParameter, new string[]
			{
				"pdns"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.AlternativeParameter, new string[]
			{
				"var",
				"pers",
				"inout",
				"typ",
				"nam",
				"dim"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.LabelStatement, new string[]
			{
				"nam"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ReturnStatement, new string[]
			{
				"exp"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.RaiseStatement, new string[]
			{
				"exp"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ConnectStatement, new string[]
			{
				"vrf",
				"ref"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.GotoStatement, new string[]
			{
				"ref"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.AssignmentStatement, new string[]
			{
				"vrf",
				"ref"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.IfStatement, new string[]
			{
				"exp",
				"tsmts",
				"eits",
				"esmts",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.CompactIfStatement, new string[]
			{
				"exp",
				"smts"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.WhileStatement, new string[]
			{
				"exp",
				"smts",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ForStatement, new string[]
			{
				"nam",
				"fexp",
				"texp",
				"sexp",
				"smts",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.TestStatement, new string[]
			{
				"exp",
				"cses",
				"smts",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ProcedureCallStatement, new string[]
			{
				"ref",
				"args"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ElseifStatementPart, new string[]
			{
				"exp",
				"smts"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.CaseStatementPart, new string[]
			{
				"exp",
				"smts"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.RequiredArgument, new string[]
			{
				"ref",
				"exp"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.OptionalArgument, new string[]
			{
				"ref",
				"exp",
				"vrf"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.ProcedureEvaluateAndCall, new string[]
			{
				"exp",
				"args"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.AliasTypeDeclaration, new string[]
			{
				"local",
				"typ",
				"nam"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.RecordDeclaration, new string[]
			{
				"local",
				"nam",
				"rcps",
				"end"
			});
			RobRapidObjectChildrenData.Names.Add(RobRapidObjectType.RecordComponentDeclaration, new string[]
			{
				"typ",
				"nam"
			});
		}
	}
}
