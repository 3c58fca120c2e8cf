/*
 * Fills a scope from RobApi2Data and sends every symbol whose URL names a task into a child
 * TaskScope for that task. Load clears the tasks, registers a default "T_ROB1" task, then defines
 * types, records, procedures and variables in that order, so each later group can resolve names
 * from earlier ones. The private Define reassigns _currentTaskScope for each task-qualified
 * symbol, and Load ends by resetting it to the default task. Bad entries are mostly skipped;
 * define errors for records and variables are written to the console, while errors in types and
 * procedures propagate out of Load.
 */
using Antlr4.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2
{
    using Antlr4.Runtime.Tree;
    using Rapid.Table;
    using RobApi2;

	public class RobApi2Scope : BaseScope
	{
        /// <summary>
        /// Changed as a side effect of each task-qualified Define during loading; after Load it is
        /// the T_ROB1 task.
        /// </summary>
        private TaskScope _currentTaskScope;

        public TaskScope CurrentTaskScope
        {
            get { return _currentTaskScope; }
        }

        /// <summary>
        /// Keyed by each task scope's own name.
        /// </summary>
        private Dictionary<string, TaskScope> _taskScopes = new Dictionary<string, TaskScope>();

        public RobApi2Scope(IScope parent) : base(parent)
        {
        }

        public override string GetScopeName()
        {
            return "robapi2";
        }

        private TaskScope GetTask(string name)
        {
            TaskScope taskScope;
            // Returns null when no task of that name exists yet.
            _taskScopes.TryGetValue(name, out taskScope);
            return taskScope;
        }

        internal void Load(RobApi2Data robApiData)
        {
            _taskScopes.Clear();

            // Registered before any symbol, so symbols whose URL names T_ROB1 are defined into
            // this same scope.
            TaskScope defaultTask = new TaskScope(this, "T_ROB1");
            _taskScopes.Add(defaultTask.GetScopeName(), defaultTask);

            //Begin to fill robapi2Scope: types -> records -> procs -> variables.
            DefineTypes(robApiData);
            DefineRecords(robApiData);
            DefineProcs(robApiData);
            DefineVariables(robApiData);

            _currentTaskScope = defaultTask;
        }

        private void DefineVariables(RobApi2Data robApiData)
        {
            foreach (VariableSymbol variableSymbol in robApiData.Variables)
            {
                // A slash past index 6 marks a task-qualified URL, the same test used by
                // GetTaskFromUrl. Example: in "RAPID/x" the last slash is at index 5, so there is
                // no task; in "RAPID/T_ROB1/x" it is at index 12.
                if (variableSymbol.SymbolUrl.LastIndexOf("/") > 6 && variableSymbol.Local)
                {
                    if (!variableSymbol.SymbolUrl.Contains("T_ROB1"))
                    {
                        // A local variable of any other task ends here; a local T_ROB1 variable
                        // goes on to the define branch below.
                        continue;
                    }
                }
                if (!String.IsNullOrWhiteSpace(variableSymbol.Name))
                {
                    string name = variableSymbol.Name;
                    if (!String.IsNullOrWhiteSpace(variableSymbol.TypeName))
                    {
                        string typeName = variableSymbol.TypeName;
                        // Variables with an unresolved type are skipped without any message.
                        IRapidType type = Resolve(typeName) as IRapidType;
                        if (type != null)
                        {
                            try
                            {
                                // A positive Ndim wraps the element type in an ArrayType with that
                                // dimension count.
                                if (variableSymbol.Ndim > 0)
                                {
                                    type = new ArrayType(type, variableSymbol.Ndim);
                                }
                                Define(new Table.VariableSymbol(name, type), variableSymbol);
                            }
                            catch (Exception exc)
                            {
                                // Any failure in wrapping or defining is printed and the loop goes
                                // on to the next variable.
                                Console.WriteLine(exc.Message);
                            }
                        }
                    }
                }
            }
        }

        private void DefineProcs(RobApi2Data robApiData)
        {
            foreach (InstructionSymbol instructionSymbol in robApiData.Proc)
            {
                // Local procedures with a task-qualified URL are skipped, including those of
                // T_ROB1, unlike local variables.
                if (instructionSymbol.IsLocal && instructionSymbol.SymbolUrl.LastIndexOf("/") > 6)
                {
                    continue;
                }
                if (!String.IsNullOrWhiteSpace(instructionSymbol.Name))
                {
                    string name = instructionSymbol.Name;
                    IRapidType returnType = null;
                    if (!String.IsNullOrWhiteSpace(instructionSymbol.ReturnType))
                    {
                        // Stays null when the return type is missing or does not resolve.
                        returnType = Resolve(instructionSymbol.ReturnType) as IRapidType;
                    }
                    RoutineSymbol routineSymbol = new RoutineSymbol(name, returnType, this);
                    // Holds the number of the last argument that was defined; it starts at 0.
                    int argNum = 0;
                    foreach (InstructionArgumentSymbol instructionArgumentSymbol in instructionSymbol.Arguments)
                    {
                        string argName = instructionArgumentSymbol.Name;
                        string argTypeName = instructionArgumentSymbol.TypeName;
                        int argNumber = instructionArgumentSymbol.ArgumentNumber;
                        bool argOptional = instructionArgumentSymbol.Optional;
                        // A required argument is skipped when its number equals that of the last
                        // defined one. Example: after an argument numbered 2 is defined, a
                        // required argument also numbered 2 is skipped, while an optional one
                        // numbered 2 is still defined. A required argument numbered 0 that comes
                        // first is skipped as well.
                        if (!argOptional && argNum == argNumber)
                        {
                            continue;
                        }
                        IRapidType argType = null;
                        // This prefix test is case-sensitive, while DefineTypes ignores case for
                        // the same prefix.
                        if (argTypeName.StartsWith("ANYTYPE"))
                        {
                            argType = SymbolTable._anyType;
                        }
                        else
                        {
                            argType = Resolve(argTypeName) as IRapidType;
                        }
                        // Arguments with unresolved types are dropped and do not advance argNum.
                        if (argType != null)
                        {
                            if (instructionArgumentSymbol.Dim > 0)
                            {
                                argType = new ArrayType(argType, instructionArgumentSymbol.Dim);
                            }
                            if (argOptional)
                            {
                                routineSymbol.Define(new OptionalVariableSymbol(argName, argType, argNumber));
                            }
                            else
                            {
                                routineSymbol.Define(new Table.VariableSymbol(argName, argType, argNumber, DataDeclarationType.Parameter, AccessMode.In));
                            }
                            argNum = argNumber;
                        }
                    }
                    // There is no try here, so a define failure propagates out of Load.
                    Define(routineSymbol, instructionSymbol);
                }
            }
        }

        /// <summary>
        /// Defines record types in two passes. Records named pos or orient and records with no
        /// components are skipped. A record that has any member type unresolved in the first pass
        /// is queued and retried once all other records are defined. Example: if record A has a
        /// member of type B and B is listed after A, then A is queued in pass 1, B is defined, and
        /// A is defined in pass 2.
        /// </summary>
        private void DefineRecords(RobApi2Data robApiData)
        {
            Queue<RecordSymbol> delayedQueue = new Queue<RecordSymbol>();
            foreach (RecordSymbol recordSymbol in robApiData.Record)
            {
                bool hasUnknownMembers = false;
                if (recordSymbol.Name == "pos" || recordSymbol.Name == "orient")
                {
                    continue;
                }
                if (recordSymbol.Components.Count > 0)
                {
                    List<Symbol> members = new List<Symbol>();
                    foreach (RecordComponentSymbol recordComponentSymbol in recordSymbol.Components)
                    {
                        IRapidType currentType = Resolve(recordComponentSymbol.TypeName) as IRapidType;
                        if (currentType == null)
                        {
                            hasUnknownMembers = true;
                        }
                        // A member is added even when its type is null; the flag only decides
                        // whether the record is deferred.
                        members.Add(new Table.VariableSymbol(recordComponentSymbol.Name, currentType));
                    }

                    try
                    {
                        if (hasUnknownMembers)
                        {
                            delayedQueue.Enqueue(recordSymbol);
                        }
                        else
                        {
                            Define(new Table.RecordSymbol(recordSymbol.Name, this, members), recordSymbol);
                        }
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine(exc.Message);
                    }
                }
            }

            // The single retry: any member still unresolved here is defined with a null type.
            foreach (RecordSymbol recordSymbol in delayedQueue)
            {
                if (recordSymbol.Name == "pos" || recordSymbol.Name == "orient")
                {
                    continue;
                }
                if (recordSymbol.Components.Count > 0)
                {
                    List<Symbol> members = new List<Symbol>();
                    foreach (RecordComponentSymbol recordComponentSymbol in recordSymbol.Components)
                    {
                        IRapidType currentType = Resolve(recordComponentSymbol.TypeName) as IRapidType;
                        members.Add(new Table.VariableSymbol(recordComponentSymbol.Name, currentType));
                    }

                    try
                    {
                        Define(new Table.RecordSymbol(recordSymbol.Name, this, members), recordSymbol);
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine(exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Defines each non-built-in type as an alias: it gets the type index of its base type when
        /// TypeName resolves, and SymbolTable.tUSER otherwise. Types with blank names are skipped.
        /// </summary>
        private void DefineTypes(RobApi2Data robApiData)
        {
            foreach (TypeSymbol typeSymbol in robApiData.Types)
            {
                if (!String.IsNullOrWhiteSpace(typeSymbol.Name))
                {
                    string name = typeSymbol.Name;
                    //Predefined Definitions
                    if (name == "dnum" || name == "num" || name == "string" || name == "bool" || name == "switch" || name.StartsWith("anytype", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    IRapidType type = null;
                    if (!String.IsNullOrWhiteSpace(typeSymbol.TypeName))
                    {
                        type = Resolve(typeSymbol.TypeName) as IRapidType;
                    }
                    if (type != null)
                    {
                        Define(new AliasSymbol(name, type.TypeIndex), typeSymbol);
                    }
                    else
                    {
                        Define(new AliasSymbol(name, SymbolTable.tUSER), typeSymbol);
                    }
                }
            }
        }

        /// <summary>
        /// A symbol whose URL names a task goes into that task's scope, which is created on first
        /// use; any other symbol goes into this scope itself.
        /// </summary>
        private void Define(Symbol symbol, RapidSymbol rapidSymbol)
        {
            string task = GetTaskFromUrl(rapidSymbol.SymbolUrl);
            if (!String.IsNullOrWhiteSpace(task))
            {
                _currentTaskScope = GetTask(task);
                if (_currentTaskScope == null)
                {
                    _currentTaskScope = new TaskScope(this, task);
                    _taskScopes.Add(_currentTaskScope.GetScopeName(), _currentTaskScope);
                }
                _currentTaskScope.Define(symbol, rapidSymbol);
            }
            else
            {
                Define(symbol);
            }
        }

        /// <summary>
        /// Example: "RAPID/T_ROB1/x" becomes "T_ROB1/x" after the replace, and the text before its
        /// first slash, "T_ROB1", is returned. A URL with no slash past index 6 returns null.
        /// </summary>
        private string GetTaskFromUrl(string url)
        {
            if (url.LastIndexOf("/") > 6)
            {
                string tempStr = url.Replace("RAPID/", "");
                return tempStr.Substring(0, tempStr.IndexOf("/"));
            }

            return null;
        }
    }
}
