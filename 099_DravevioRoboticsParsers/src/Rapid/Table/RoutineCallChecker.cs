/*
 * Steps through a routine's parameters in order while the arguments of one call are checked, and
 * returns the type each argument should have. _nextProcArgTypeIndex points at the next parameter
 * not yet visited, _currentProcArgTypeIndex at the last one visited, and _argChecked counts the
 * arguments that have been matched. A required argument skips any optional parameters, an optional
 * argument is matched by name while scanning forward, and HaveAllArgumentsBeenSupplied checks that
 * no required parameter is left. Mismatches are reported as R300 to R302 through
 * ErrorMessageFactory, and the call returns null. The parameterless constructor only sets
 * LateBinding and leaves no routine to check against.
 */
using System;
using System.Linq;
using Antlr4.Runtime.Tree;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class RoutineCallChecker
    {
        RoutineSymbol _routineSymbol;
        private int _nextProcArgTypeIndex = 0;
        private int _currentProcArgTypeIndex;
        private int _argChecked = 0;
        public string RoutineName
        {
            get
            {
                return _routineSymbol.Name;
            }
        }
        /// <summary>
        /// Set only by the parameterless constructor, which stores no routine symbol, so the
        /// members that read the routine need the other constructor.
        /// </summary>
        public bool LateBinding { get; private set; }
        public bool IsUndefined
        {
            get
            {
                // When the routine's type is SymbolTable._undefined, both Get methods return null
                // without checking anything.
                return _routineSymbol.RapidType == SymbolTable._undefined;
            }

        }
        public RoutineCallChecker()
        {
            LateBinding = true;
        }
        public RoutineCallChecker(RoutineSymbol routineSymbol)
        {
            _routineSymbol = routineSymbol;
        }

        internal IRapidType GetRequiredType(RapidParser.RequiredProcedureArgumentContext context)
        {
            if (IsUndefined)
            {
                return null;
            }
            Symbol s = null;
            // For parameters (a, \b, c), the first required argument gets a's type and the second
            // skips \b and gets c's type, which leaves the next cursor at 3.
            do
            {
                // Running past the last parameter means there are more required arguments than
                // parameters, and this is reported as R300.
                if (_nextProcArgTypeIndex >= _routineSymbol.GetMembers().Count)
                {
                    ErrorMessageFactory.Create("R300", $"To many required arguments supplied to routine call : {RoutineName}",
                        context.Start);
                    return null;
                }

                s = _routineSymbol.GetMembers().Values.Skip(_nextProcArgTypeIndex).FirstOrDefault();
                _currentProcArgTypeIndex= _nextProcArgTypeIndex;
                _nextProcArgTypeIndex++;
            } while (s is OptionalVariableSymbol);

            // Counts the matched argument, which GetNext later uses to skip parameters that are
            // already used up.
            _argChecked++;
            return s.RapidType;
        }

        internal IRapidType GetOptionalType(RapidParser.OptionalProcedureArgumentContext context)
        {
            if (IsUndefined)
            {
                return null;
            }

            string argName = context.IDENTIFIER().GetText();
            IProcedureArgument procArg = null;
            do
            {
                procArg = this.GetNext();
                if (procArg!=null)
                {
                    // If the next unused parameter is required, an optional argument is out of
                    // place at this point, and R301 is reported.
                    if (!(procArg is OptionalVariableSymbol))
                    {
                        ErrorMessageFactory.Create("R301", $"optional argument '{argName}' supplied but expected required for routine call: {RoutineName}",
                            context.Start); return null;
                    }
                    var optArg = (procArg as OptionalVariableSymbol);
                    // Names are compared ignoring case; an optional parameter that does not match
                    // is passed over and counts as omitted.
                    if (argName.Equals(optArg.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        this._argChecked++;
                        return procArg.RapidType;
                    }
                }


                // Running out of parameters without a name match is reported as R302.
                if (_nextProcArgTypeIndex >= _routineSymbol.GetMembers().Count)
                {
                    ErrorMessageFactory.Create("R302",
                        $"To many optional arguments supplied to routine call: {RoutineName}",
                        context.Start);
                    return null;
                }
            } while (procArg is OptionalVariableSymbol);

            throw new RapidParserException("hhmmmm");
        }

        /// <summary>
        /// Moves the cursor forward and returns the first parameter that implements
        /// IProcedureArgument and has not been used up, or null once the list is exhausted.
        /// </summary>
        private IProcedureArgument GetNext()
        {
            IProcedureArgument symbol = null;
            while (symbol == null)
            {
                if (_nextProcArgTypeIndex >= _routineSymbol.GetMembers().Count)
                {
                    return null;
                }
  
                symbol = _routineSymbol.GetMembers().Values.Skip(_nextProcArgTypeIndex).FirstOrDefault() as IProcedureArgument;
                _currentProcArgTypeIndex = _nextProcArgTypeIndex;
                this._nextProcArgTypeIndex++;
                if (symbol!=null)
                {
                    // That parameter was already used up by an earlier argument, so it is skipped.
                    if (_argChecked > symbol.ProcedureArgumentIndex)
                    {
                        symbol = null;
                    }
                    else
                    {
                        return symbol;
                    }
                }
            }
            return symbol;

        }

        /// <summary>
        /// Returns the parameter visited last by either Get method, or null when the cursor is past
        /// the end.
        /// </summary>
        internal Symbol GetCurrentSymbol()
        {
            if (_currentProcArgTypeIndex >= _routineSymbol.GetMembers().Count)
            {
                return null;
            }
            return _routineSymbol.GetMembers().Values.Skip(_currentProcArgTypeIndex).FirstOrDefault();
        }

        /// <summary>
        /// Every parameter from the next cursor onward must be optional: for (a, \b), once a has
        /// been supplied the cursor is 1 and \b is optional, so the result is true.
        /// </summary>
        internal bool HaveAllArgumentsBeenSupplied()
        {
            for (int i = _nextProcArgTypeIndex; i < _routineSymbol.GetMembers().Values.Count; i++)
            {
                if (!(_routineSymbol.GetMembers().Values.Skip(i).FirstOrDefault() is OptionalVariableSymbol))
                {
                   return false;
                }
            }

            return true;
        }
    }
}
