/*
 * A routine as a scoped symbol: its type is the return type and its members are its parameters,
 * kept in a dictionary that ignores case. RoutineCallChecker walks those parameters by position in
 * the dictionary's enumeration order.
 */
using Antlr4.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public class RoutineSymbol : ScopedSymbol
    {
        Dictionary<string, Symbol> _orderedArgs = new Dictionary<string, Symbol>(
            StringComparer.OrdinalIgnoreCase);

        public RoutineSymbol(string name, IRapidType retType, IScope parent)
            :base(name, retType, parent)
        {
        }

        public override Dictionary<string, Symbol> GetMembers()
        {
            return _orderedArgs;
        }

        public override void Define(Symbol sym)
        {
            base.Define(sym);
        }

        /// <summary>
        /// Returns null both for an unknown name and for a member that is not an
        /// IProcedureArgument.
        /// </summary>
        public IProcedureArgument GetArgument(string argName)
        {
            if (_orderedArgs.ContainsKey(argName))
            {
                return _orderedArgs[argName] as IProcedureArgument;
            }
            return null;
        }

        /// <summary>
        /// Lists the names in the same enumeration order that RoutineCallChecker uses for
        /// positions.
        /// </summary>
        public List<string> GetArgumentNames()
        {
            return _orderedArgs.Select(s => s.Key).ToList();
        }
    }
}
