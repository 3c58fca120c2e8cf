/*
 * Turns symbol descriptions into typed symbol objects, either from a semicolon-separated string or
 * from a response item. Both paths look up a three-letter type code in a shared case-insensitive
 * table and hand the rest of the input to the matching subclass's Parse. The base class then fills
 * in name, URL and type and makes the URL begin with "/". Symbols compare equal, and hash alike,
 * by URL, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace RobotStudio.Services.RobApi
{
    public abstract class RobSymbol : IEquatable<RobSymbol>
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards; lookups ignore case, so
        /// "var" and "VAR" both give Variable, and an unknown code throws KeyNotFoundException.
        /// </summary>
        static Dictionary<string, RobSymbolType> _symTypeMap;


        public string Name;
        public string Url;
        public RobSymbolType Type;
        public bool Named;

        static RobSymbol()
        {
            _symTypeMap = new Dictionary<string, RobSymbolType>(StringComparer.OrdinalIgnoreCase);
            _symTypeMap.Add("ATM", RobSymbolType.Atomic);
            _symTypeMap.Add("REC", RobSymbolType.Record);
            _symTypeMap.Add("ALI", RobSymbolType.Alias);
            _symTypeMap.Add("RCP", RobSymbolType.RecordComponent);
            _symTypeMap.Add("CON", RobSymbolType.Constant);
            _symTypeMap.Add("VAR", RobSymbolType.Variable);
            _symTypeMap.Add("PER", RobSymbolType.Persistent);
            _symTypeMap.Add("PAR", RobSymbolType.Parameter);
            _symTypeMap.Add("LAB", RobSymbolType.Label);
            _symTypeMap.Add("FOR", RobSymbolType.For);
            _symTypeMap.Add("FUN", RobSymbolType.Function);
            _symTypeMap.Add("PRC", RobSymbolType.Procedure);
            _symTypeMap.Add("TRP", RobSymbolType.Trap);
            _symTypeMap.Add("MOD", RobSymbolType.Module);
            _symTypeMap.Add("TSK", RobSymbolType.Task);
            
        }

        /// <summary>
        /// Example: "#2;x;T/M/x;VAR;..." sets version 2 and moves idx to 1, so name "x" and URL
        /// "T/M/x" are read next. Without a leading '#', version stays 0 and idx starts at 0.
        /// </summary>
        internal static RobSymbol Parse(string data)
        {
            string[] items = data.Split(';');
            int idx = 0;

            int version = 0;
            if (items[idx][0] == '#')
            {
                version = int.Parse(items[idx].Substring(1));
                idx++;
            }
            return Parse(items, ref idx, version);
        }

        /// <summary>
        /// Reads name and URL in that order and advances idx past both, so the shared idx points at
        /// the type code on return.
        /// </summary>
        internal static RobSymbol Parse(string[] parts, ref int idx, int version)
        {
            string name = parts[idx++];
            string url = parts[idx++];
            return Parse(name, url, parts, ref idx, version);
        }

        /// <summary>
        /// The type code is read at idx, then idx moves on, so each subclass Parse starts at its
        /// own first field and advances the same idx past whatever it consumes.
        /// </summary>
        internal static RobSymbol Parse(string name, string url, string[] parts, ref int idx, int version)
        {
            RobSymbolType type = _symTypeMap[parts[idx++]];
            RobSymbol sym = null;

            switch (type)
            {
                case RobSymbolType.Function:            sym = RobSymbolFunction.Parse(parts, ref idx, version); break;
                case RobSymbolType.Trap:                sym = RobSymbolTrap.Parse(parts, ref idx, version); break;
                case RobSymbolType.Procedure:           sym = RobSymbolProcedure.Parse(parts, ref idx, version); break;
                case RobSymbolType.Parameter:           sym = RobSymbolParameter.Parse(parts, ref idx, version); break;
                case RobSymbolType.Constant:            sym = RobSymbolConstant.Parse(parts, ref idx, version); break;
                case RobSymbolType.Persistent:          sym = RobSymbolPersistent.Parse(parts, ref idx, version); break;
                case RobSymbolType.Variable:            sym = RobSymbolVariable.Parse(parts, ref idx, version); break;
                case RobSymbolType.Atomic:              sym = RobSymbolAtomic.Parse(parts, ref idx, version); break;
                case RobSymbolType.Record:              sym = RobSymbolRecord.Parse(parts, ref idx, version); break;
                case RobSymbolType.RecordComponent:     sym = RobSymbolRecordComponent.Parse(parts, ref idx, version); break;
                case RobSymbolType.Alias:               sym = RobSymbolAlias.Parse(parts, ref idx, version); break;
                case RobSymbolType.Module:              sym = RobSymbolModule.Parse(parts, ref idx, version); break;
                case RobSymbolType.Task:                sym = RobSymbolTask.Parse(parts, ref idx, version); break;
                case RobSymbolType.For:                 sym = RobSymbolFor.Parse(parts, ref idx, version); break;
                case RobSymbolType.Label:               sym = RobSymbolLabel.Parse(parts, ref idx, version); break;
                default: throw new Exception("Unknown symbol type");
            }

            // Name, Url and Type are set here rather than by the subclass parsers, so those
            // parsers only read the fields after the type code.
            sym.Name = name;
            sym.Url = url;
            sym.Type = type;

            // URL normalisation for the string path: "T/M/" becomes "/T/M/" and then "/T/M", so
            // URLs compare the same with or without a leading or trailing slash.
            if (!sym.Url.StartsWith("/"))
            {
                sym.Url = "/" + sym.Url;
            }

            if (sym.Url.EndsWith("/"))
            {
                sym.Url = sym.Url.Substring(0, sym.Url.Length - 1);
            }
            
            return sym;
        }

        /// <summary>
        /// Unlike the string path, the name is not read from the input. It is the last segment of
        /// "symburl", and no trailing slash is removed.
        /// </summary>
        internal static RobSymbol ParseRws(IRwsResponseItem item)
        {
            // Set before any lookup on the item, so it is already in place for the "symtyp" and
            // "symburl" reads below.
            item.ThrowForMissingData = true;
            RobSymbolType type = _symTypeMap[item["symtyp"]];
            RobSymbol sym = null;
            switch (type)
            {
                case RobSymbolType.Function: sym = RobSymbolFunction.Parse(item); break;
                case RobSymbolType.Trap: sym = RobSymbolTrap.Parse(item); break;
                case RobSymbolType.Procedure: sym = RobSymbolProcedure.Parse(item); break;
                case RobSymbolType.Parameter: sym = RobSymbolParameter.Parse(item); break;
                case RobSymbolType.Constant: sym = RobSymbolConstant.Parse(item); break;
                case RobSymbolType.Persistent: sym = RobSymbolPersistent.Parse(item); break;
                case RobSymbolType.Variable: sym = RobSymbolVariable.Parse(item); break;
                case RobSymbolType.Atomic: sym = RobSymbolAtomic.Parse(item); break;
                case RobSymbolType.Record: sym = RobSymbolRecord.Parse(item); break;
                case RobSymbolType.RecordComponent: sym = RobSymbolRecordComponent.Parse(item); break;
                case RobSymbolType.Alias: sym = RobSymbolAlias.Parse(item); break;
                case RobSymbolType.Module: sym = RobSymbolModule.Parse(item); break;
                case RobSymbolType.Task: sym = RobSymbolTask.Parse(item); break;
                case RobSymbolType.For: sym = RobSymbolFor.Parse(item); break;
                case RobSymbolType.Label: sym = RobSymbolLabel.Parse(item); break;
                default: throw new Exception("Unknown symbol type");
            }

            // The URL is assigned after the subclass Parse, which overwrites any value that Parse
            // set.
            sym.Url = item["symburl"];
            if (!sym.Url.StartsWith("/"))
            {
                sym.Url = "/" + sym.Url;
            }
            sym.Type = type;
            // Example: "T/M/x" becomes "/T/M/x", giving the name "x". With "/T/M/" the last '/' is
            // the final character, so the name is empty.
            sym.Name = sym.Url.Substring(sym.Url.LastIndexOf('/') + 1);
            return sym;
        }

        /// <summary>
        /// Returns the normalised URL, the same value that equality uses.
        /// </summary>
        public override string ToString()
        {
            return Url;
        }

        #region IEquatable<RobSymbol> Members

        /// <summary>
        /// Identity is the URL alone, compared ordinally and ignoring case. Two symbols with
        /// different names or types but the URLs "/T/M/x" and "/t/m/X" are equal.
        /// </summary>
        public bool Equals(RobSymbol other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            return StringComparer.OrdinalIgnoreCase.Equals(Url, other.Url);
        }

        #endregion

        #region Object overrides

        public override bool Equals(object obj)
        {
            // Objects that are not RobSymbol become null here, so the typed Equals returns false
            // for them.
            RobSymbol symbol = obj as RobSymbol;
            return Equals(symbol);
        }

        /// <summary>
        /// Uses the same comparer as Equals, so symbols that are equal hash alike and work as
        /// dictionary or set keys. Both parse paths set Url, which this needs.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Url);
        }

        public static bool operator ==(RobSymbol lhs, RobSymbol rhs)
        {
            // Two nulls, or the same instance, are equal. Exactly one null is unequal. Otherwise
            // the comparison matches Equals.
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
            {
                return false;
            }
            return StringComparer.OrdinalIgnoreCase.Equals(lhs.Url, rhs.Url);
        }

        public static bool operator !=(RobSymbol lhs, RobSymbol rhs)
        {
            return !(lhs == rhs);
        }


        #endregion

        #region Parsing utils

        /// <summary>
        /// Matching is exact and case-sensitive, unlike the type-code table. An empty string counts
        /// as Unknown, and any other unlisted text throws ArgumentException with that text as its
        /// message.
        /// </summary>
        internal static RobSymbolValueType ParseValueType(string s)
        {
            switch (s)
            {
                case "unknown": case "": return RobSymbolValueType.Unknown;
                case "none": return RobSymbolValueType.None;
                case "nonval": return RobSymbolValueType.NonVal;
                case "val": return RobSymbolValueType.Val;
                case "semival": return RobSymbolValueType.SemiVal;
                default: throw new ArgumentException(s);
            }
        }

        /// <summary>
        /// There is no empty or unknown case here: any string outside the five listed values,
        /// including "", throws ArgumentException.
        /// </summary>
        internal static RobSymbolTransferMode ParseTransferMode(string s)
        {
            switch (s)
            {
                case "in": return RobSymbolTransferMode.In;
                case "inout": return RobSymbolTransferMode.InOut;
                case "pers": return RobSymbolTransferMode.Pers;
                case "ref": return RobSymbolTransferMode.Ref;
                case "var": return RobSymbolTransferMode.Var;
                default: throw new ArgumentException(s);
            }
        }

        #endregion
    }
}
