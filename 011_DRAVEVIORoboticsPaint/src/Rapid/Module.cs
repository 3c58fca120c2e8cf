/*
 * Parses one RAPID module from its 'module' keyword to 'endmodule', recording the header, name,
 * attributes and footer, and the variables and routines found between them. Parse runs a small
 * state machine over parser tokens and passes the remaining tokens to ParseContent, which tries a
 * Variable first and a Routine second. The variable and routine lists are the shared state:
 * GetContext, GetVariables, GetVariable and GetRoutine read them, while OnInserted and AddRoutine
 * add to them and re-sort them by start position with RapidItemComparer. OnDeleted and OnInserted
 * shift stored ranges as text is edited, and OnDeleted removes the module from its document once a
 * keyword no longer reads as one.
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Paint.Rapid.Internal;
using DRAVEVIO.Robotics.Paint.Collections;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    /// <summary>
    /// Provides access to a RAPID module
    /// </summary>
    public class Module : RapidItem
    {
        #region Parse data

        /// <summary>
        /// Defines start text of a module section
        /// </summary>
        internal const string _ModuleStartText = "module";

        /// <summary>
        /// Defines end text of a module section
        /// </summary>
        internal const string _ModuleEndText = "endmodule";

        /// <summary>
        /// Defines starts of a module's attibute list
        /// </summary>
        private const string _ModuleAttibutesStart = "(";

        /// <summary>
        /// Defines ends of a module's attibute list
        /// </summary>
        private const string _ModuleAttributesEnd = ")";

        /// <summary>
        /// Defines ends of a variable
        /// </summary>
        private const char _VariableTerminator = ';';

        /// <summary>
        /// Defines position of the module text
        /// </summary>
        private TextRange m_rangeHeader;

        /// <summary>
        /// Defines position of the 'module' keyword
        /// </summary>
        private RapidText m_keywordModule;

        /// <summary>
        /// Defines position of the 'endmodule' keyword
        /// </summary>
        private RapidText m_keywordEndmodule;

        /// <summary>
        /// Position of the footer of the module
        /// </summary>
        private TextRange m_rangeFooter;

        /// <summary>
        /// Name of module
        /// </summary>
        private RapidText m_Name;

        /// <summary>
        /// Attributes (system, nostepin, viewonly, readonly and noview).
        /// </summary>
        private ModuleAttribute m_ModuleAttributes;

        /// <summary>
        /// Collection of all variables defined in this module.
        /// </summary>
        private List<Variable> m_lstVariables;

        /// <summary>
        /// Collection of all routine defined in this module.
        /// </summary>
        private List<Routine> m_lstRoutines;

        /// <summary>
        /// Used for parsing the module text.
        /// </summary>
        private enum Type
        {
            /// <summary>
            /// Parse starts in ModuleStartText until 'module' is seen, uses ModuleName for the
            /// token after it, and moves to ModuleEndText once the header is done.
            /// </summary>
            ModuleStartText,
            ModuleName,
            ModuleAttributeList,
            ModuleEndText
        }

        #endregion

        #region Properties

        /// <summary>
        /// Starts as the 'module' token range; Parse widens it to the end of the name and, when
        /// there is an attribute list, to its closing ')'.
        /// </summary>
        public TextRange Header
        {
          get
          {
            return m_rangeHeader;
          }
        }

        /// <summary>
        /// Range of the 'endmodule' token as set by Parse; OnDeleted and OnInserted shift it with
        /// later edits.
        /// </summary>
        public TextRange Footer
        {
          get
          {
            return m_rangeFooter;
          }
        }

        /// <summary>
        /// m_Name is assigned only when Parse reaches the ModuleName state, so Parse must have got
        /// that far before this property or ToString is used.
        /// </summary>
        public string Name
        {
          get
          {
            return m_Name.Text;
          }

          set
          {
            m_Name.Text = value;
          }
        }

        /// <summary>
        /// A ReadOnly or NoView attribute makes the module read-only whatever the document says;
        /// otherwise a read-only document, and then the base item, decide.
        /// </summary>
        public override bool ReadOnly
        {
          get
          {
            if ((m_ModuleAttributes & (ModuleAttribute.ReadOnly | ModuleAttribute.NoView)) != 0)
            {
              return true;
            }
            if (Document != null && Document.ReadOnly)
            {
              return true;
            }
            return base.ReadOnly;
          }
        }

        private ModuleAttribute Attributes
        {
          get
          {
            return m_ModuleAttributes;
          }
        }

        /// <summary>
        /// AsReadOnly gives a wrapper over the live list, so callers see later additions and
        /// re-sorts but cannot change the list through it.
        /// </summary>
        public IList<Variable> Variables
        {
          get
          {
            return m_lstVariables.AsReadOnly();
          }
        }

        public IList<Routine> Routines
        {
          get
          {
            return m_lstRoutines.AsReadOnly();
          }
        }

        #endregion

        /// <summary>
        /// Only the lists and attributes are set here; the name, keywords, header and footer stay
        /// unset until Parse runs.
        /// </summary>
        internal Module(Document document, RapidItem parent) : base(document, parent)
        {
          m_lstVariables = new List<Variable>();
          m_lstRoutines = new List<Routine>();

          m_ModuleAttributes = ModuleAttribute.None;
        }

        /// <summary>
        /// Scans tokens from rangeModule until 'endmodule' closes the module; on success
        /// rangeModule spans 'module' through 'endmodule' and becomes Range. Returns false when
        /// 'endmodule' comes before any 'module', or when the tokens run out first.
        /// </summary>
        internal override bool Parse(Parser parser, ref TextRange rangeModule)
        {
            // Range defining next token
            TextRange range = new TextRange(rangeModule);
            // Uninitialize position of module text
            m_rangeHeader = new TextRange(rangeModule);
            // Uninitialize position of endmodule text
            m_rangeFooter = new TextRange(rangeModule);
            // Define module keyword range
            m_keywordModule = new RapidText(Document, this, range);
            // Define endmodule keyword range
            m_keywordEndmodule = new RapidText(Document, this, range);

            // Parser state
            Module.Type parserState = Module.Type.ModuleStartText;
            // Reset so that parsing again does not keep attribute flags from an earlier parse.
            m_ModuleAttributes = ModuleAttribute.None;

            // Each pass begins its search where the last token ended. The 'module' test comes
            // before any state test, so a 'module' token met in any state restarts the header.
            do
            {
                // Update line number
                parser.ParsedLine(range.Start.Line);
                // Move start of range to start of end of last found token
                range.Start.Column = range.End.Column;
                range.Start.Line = range.End.Line;
                // prevRange records where the search for this token began, so the keyword parsers
                // and ParseContent can read again from before the token.
                TextRange prevRange = range;
                // Read next token
                parser.NextToken(Document, ref range);

                if (parser.TokenEqualsNoCase(Module._ModuleStartText))
                {
                    // The keyword RapidText parses its own copy of the pre-token range, which
                    // leaves range on the token just read.
                    TextRange mRange = new TextRange(prevRange);
                    m_keywordModule.Parse(parser, ref mRange);
                    m_rangeHeader = range;
                    // The module's start moves to the 'module' keyword, so any text before it
                    // falls outside the module's range.
                    rangeModule.Start.Line = range.Start.Line;
                    rangeModule.Start.Column = range.Start.Column;
                    parserState = Module.Type.ModuleName;
                }
                else if (parserState == Type.ModuleName)
                {
                    // Create new RapidText object
                    m_Name = new RapidText(Document, this, range);
                    // Move start of range past name of module
                    range.Start.Column = range.End.Column;
                    range.Start.Line = range.End.Line;
                    // prevRange now marks the spot right after the name, which is where content
                    // parsing resumes if no attribute list follows.
                    prevRange = range;
                    // Move end of header to name of module
                    m_rangeHeader.End = range.End;

                    // Read next token
                    parser.NextToken(Document, ref range);

                    // If next token is (, there is an attribute list
                    if (parser.TokenEqualsNoCase(Module._ModuleAttibutesStart))
                    {
                        string strParameter;
                        // Reads attribute tokens until one is ')' or empty, so a list that is
                        // never closed ends when the text runs out.
                        do
                        {
                            // Do not parse the whole range
                            range.Start.Column = range.End.Column;
                            range.Start.Line = range.End.Line;
                            prevRange = range;
                            parser.NextToken(Document, ref range);
                            // Lowercased so that the switch below matches attributes in any case,
                            // e.g. 'SYSMODULE' and 'SysModule'.
                            strParameter = parser.ToString().ToLower();
                            // Ignore delimiters and arrays types
                            if (",[];(){}:!=\"|\\".IndexOf(strParameter) == -1)
                            {
                                // The delimiter test above is a substring search: a one-character
                                // token such as ',' or ')' is found there and skipped, an empty
                                // token gives index 0 and is skipped too, and a word such as
                                // 'nostepin' gives -1 and reaches this switch.
                                switch (strParameter)
                                {
                                    case "sysmodule": // System module
                                        // Flags are OR-ed together, so '(SYSMODULE, NOSTEPIN)'
                                        // sets both bits.
                                        m_ModuleAttributes |= ModuleAttribute.SystemModule;
                                        break;
                                    case "nostepin": // Skip when performing stepin
                                        m_ModuleAttributes |= ModuleAttribute.NoStepIn;
                                        break;
                                    case "viewonly": // Use SetDataVal and GetDataVal to modify data
                                        m_ModuleAttributes |= ModuleAttribute.ViewOnly;
                                        break;
                                    case "readonly": // Read only, use VAR
                                        m_ModuleAttributes |= ModuleAttribute.ReadOnly;
                                        break;
                                    case "noview": // Not viewable
                                        m_ModuleAttributes |= ModuleAttribute.NoView;
                                        break;
                                    // An unknown word is logged and skipped, and reading of the
                                    // attribute list goes on.
                                    default:
                                        Logging.Log.Msg(Logging.Log.Severity.Error, this.GetType().ToString() + "::Parse(...): Unknown module attibute '" + strParameter + "'");
                                        break;
                                }
                            }
                        }
                        while (strParameter.Length > 0 && !strParameter.Equals(Module._ModuleAttributesEnd));
                        // Set parser state to END
                        parserState = Type.ModuleEndText;
                        // Extend module header to end of attribute list
                        m_rangeHeader.End = range.End;
                    }
                    // 'endmodule' can be found directly after header
                    else if (parser.TokenEqualsNoCase(Module._ModuleEndText))
                    {
                        // A module with neither attributes nor content closes here, as in 'MODULE
                        // M ENDMODULE'.
                        TextRange eRange = new TextRange(prevRange);
                        m_keywordEndmodule.Parse(parser, ref eRange);
                        rangeModule.End.Line = range.End.Line;
                        rangeModule.End.Column = range.End.Column;
                        Range = rangeModule;
                        m_rangeFooter = range;
                        return true;
                    }
                    else if (parser.Length > 0)
                    {
                        // Without '(' the header ends at the name, and the token just read is
                        // taken as the first content item: range goes back to just after the name
                        // and ParseContent reads it again.
                        parserState = Module.Type.ModuleEndText;
                        // A token starting with '!' is not parsed as content; the loop reads on
                        // past it.
                        if (!parser.StartsWith('!'))
                        {
                            // Move back one token since next token found is not the attribute list
                            range = prevRange;
                            ParseContent(parser, ref range);
                        }
                    }
                }
                else if (parser.TokenEqualsNoCase(Module._ModuleEndText))
                {
                    // 'endmodule' before any 'module' token means this text is not a module.
                    if (parserState == Type.ModuleStartText)
                    {
                        return false;
                    }
                    TextRange mRange = new TextRange(prevRange);
                    m_keywordEndmodule.Parse(parser, ref mRange);
                    // Range is assigned only here and at the empty-module exit, so a failed parse
                    // leaves it as it was, although the header, footer and lists may have changed.
                    rangeModule.End.Line = range.End.Line;
                    rangeModule.End.Column = range.End.Column;
                    Range = rangeModule;
                    m_rangeFooter = range;
                    return true;
                }
                else if (!parser.StartsWith('!'))
                {
                    // Move back one token since next token found is not the attribute list
                    range = prevRange;
                    // ParseContent moves range past whatever it consumed, or by one token when
                    // nothing matched, so the loop keeps making progress.
                    ParseContent(parser, ref range);
                }
            } while (parser.Length > 0);

            // The tokens ran out before 'endmodule'; any variables and routines parsed so far stay
            // in the lists.
            return false;
        }

        /// <summary>
        /// Tries a Variable and then a Routine, each on a copy of range so a failed attempt leaves
        /// range unchanged; the first match is added and range moves to its end. When neither
        /// matches, one token is skipped and false is returned.
        /// </summary>
        private bool ParseContent(Parser parser, ref TextRange range)
        {
          TextRange rangeContent = new TextRange(range);
          Variable variable = new Variable(Document, this);
          if (variable.Parse(parser, ref rangeContent))
          {
            m_lstVariables.Add(variable);
            range = rangeContent;
            return true;
          }

          Routine routine = new Routine(Document, this);
          if (routine.Parse(parser, ref rangeContent))
          {
            m_lstRoutines.Add(routine);
            range = rangeContent;
            return true;
          }
          parser.NextToken(Document, ref range);
          return false;
        }

        /// <summary>
        /// The first routine's start splits the module: positions before it are searched among the
        /// variables, and positions at or after it among the routines. With no routines, every
        /// position goes to the variables; a position that no child claims, or one outside the
        /// module, falls through to the base lookup.
        /// </summary>
        internal override RapidItem GetContext(TextPosition position, out TextRange range)
        {
          if (Range.Contains(position))
          {
            // Position is before first routine
            if ((Routines.Count == 0) || (position < Routines[0].Range.Start))
            {
              // Look in variable list
              foreach (Variable variable in Variables)
              {
                RapidItem context = variable.GetContext(position, out range);
                if (context != null)
                {
                  return context;
                }
              }
            }
            // Look in routines
            else
            {
              foreach (Routine routine in Routines)
              {
                RapidItem context = routine.GetContext(position, out range);
                if (context != null)
                {
                  return context;
                }
              }
            }
          }
          return base.GetContext(position, out range);
        }

        /// <summary>
        /// Gets a list of variables defined in the module or routine.
        /// </summary>
        public virtual Collection<Variable> GetVariables(string type, RapidItem context)
        {
          // Keeps the variables whose DataType matches type, ignoring case; non-local ones are
          // always kept, and local ones only when context lies inside this module.
          List<Variable> lstVariables = new List<Variable>();
          foreach (Variable variable in m_lstVariables)
          {
            if (variable.DataType.Equals(type, StringComparison.OrdinalIgnoreCase))
            {
              // Always pick module var and pers
              if (!variable.Local)
              {
                lstVariables.Add(variable);
              }
              // Local variables
              else
              {
                // These are exact type tests, so subclasses do not match, and each type is checked
                // at a fixed depth: the module itself, a routine's parent, an instruction's
                // grandparent, or an argument's great-grandparent. context is dereferenced here,
                // so it must not be null once a local variable of the type is found.
                if (context.GetType() == typeof(Module) &&
                  context == this)
                {
                  lstVariables.Add(variable);
                }
                else if (context.GetType() == typeof(Routine) &&
                  context.Parent == this)
                {
                  lstVariables.Add(variable);
                }
                else if (context.GetType() == typeof(Instruction) &&
                  context.Parent.Parent == this)
                {
                  lstVariables.Add(variable);
                }
                else if (context.GetType() == typeof(InstructionArgument) &&
                  context.Parent.Parent.Parent == this)
                {
                  lstVariables.Add(variable);
                }
              }
            }
          }

          // A new list is built on each call.
          return new Collection<Variable>(lstVariables);
        }

        /// <summary>
        /// If the base item rejects the edit, nothing else is adjusted. Otherwise the name, header,
        /// footer and keywords are shifted, and then each variable and routine in list order.
        /// </summary>
        internal override bool OnDeleted(TextRange range)
        {
          if (!base.OnDeleted(range))
          {
            return false;
          }

          m_Name.OnDeleted(range);
          OnDeleted(range, ref m_rangeHeader, Document);
          OnDeleted(range, ref m_rangeFooter, Document);
          m_keywordModule.OnDeleted(range);
          m_keywordEndmodule.OnDeleted(range);
          foreach (Variable variable in Variables)
          {
            // Returns true early when a child rejects a deletion that lies on one line and the
            // child starts on a later line; the remaining children and the keyword checks below
            // are then skipped.
            if (!variable.OnDeleted(range) &&
              variable.Range.Start.Line > range.Start.Line &&
              range.Start.Line == range.End.Line)
            {
              return true;
            }
          }

          foreach (Routine routine in Routines)
          {
            if (!routine.OnDeleted(range) &&
              routine.Range.Start.Line > range.Start.Line &&
              range.Start.Line == range.End.Line)
            {
              return true;
            }
          }          
          
          // Kill off module
          if (!m_keywordModule.Text.Equals(_ModuleStartText, StringComparison.OrdinalIgnoreCase))
          {
            // An edit that breaks a keyword, e.g. 'endmodule' cut to 'endmodul', removes the whole
            // module from the document.
            Document.DeleteModule(this);
          }
          if (!m_keywordEndmodule.Text.Equals(_ModuleEndText, StringComparison.OrdinalIgnoreCase))
          {
            Document.DeleteModule(this);
          }
          return true;
        }

        /// <summary>
        /// Handles insertions the same way OnDeleted handles deletions, including the early return,
        /// and then checks whether the inserted text declares a new module-level variable.
        /// </summary>
        internal override bool OnInserted(TextRange range)
        {
          if (!base.OnInserted(range))
          {
            return false;
          }

          m_Name.OnInserted(range);
          OnInserted(range, ref m_rangeHeader, Document);
          OnInserted(range, ref m_rangeFooter, Document);
          m_keywordModule.OnInserted(range);
          m_keywordEndmodule.OnInserted(range);
          foreach (Variable variable in Variables)
          {
            if (!variable.OnInserted(range) &&
              variable.Range.Start.Line > range.Start.Line &&
              range.Start.Line == range.End.Line)
            {
              return true;
            }
          }
          foreach (Routine routine in Routines)
          {
            if (!routine.OnInserted(range) &&
              routine.Range.Start.Line > range.Start.Line &&
              range.Start.Line == range.End.Line)
            {
              return true;
            }
          }          
          
          
          // Check if variable was input in module
          if (
            (Routines.Count == 0) ||
            ((Routines.Count > 0 && Routines[0].Range.Start > range.End) 
            || (range.Start < Routines[0].Range.Start)))
          {
            // Reached only when there are no routines or the insertion begins before the first
            // routine; the Count == 0 test short-circuits, so Routines[0] is never read on an
            // empty list.
            TextRange jRange;
            // The new text is parsed as a declaration only when the lookup at its start resolves
            // to a Module rather than to an existing variable or routine.
            if (GetContext(range.Start, out jRange) is Module)
            {
              // The Variable parses from an empty range at the insertion start, using a new
              // Parser.
              jRange = new TextRange(range.Start, range.Start);
              Variable variable = new Variable(Document, this);
              Parser parser = new Parser();
              if (variable.Parse(parser, ref jRange))
              {
                m_lstVariables.Add(variable);
                // Re-sorting by start position keeps the list in text order, so GetVariable(-1)
                // returns the last declaration in the text.
                m_lstVariables.Sort(new RapidItemComparer<Variable>());
              }
            }
          }
          return true;
        }

        public override string ToString()
        {
          return m_Name.Text;
        }


        #region Member variables


        /// <summary>
        /// Gets variable at specified index.
        /// </summary>
        /// <param name="index">Index of variable to get.</param>
        /// <returns>First variable specified at from the end of list if index is -1.</returns>
        public Variable GetVariable(int index)
        {
            // With three variables: -1 gives index 2, 0 to 2 give those items, and 3 or -2 give
            // null. An empty list gives null even for -1.
            if (m_lstVariables.Count == 0)
            {
                return null;
            }
            else if (index == -1)
            {
                return m_lstVariables[m_lstVariables.Count - 1];
            }
            else if (index < 0 || index > (m_lstVariables.Count - 1))
            {
                return null;
            }
            return m_lstVariables[index];
        }

        public Variable GetVariable(string name, RapidItem context)
        {
          // Climbs from context to its module, with fixed hops for a routine, an instruction or an
          // argument and then parent links until a Module or null is reached. Any other context
          // starts the climb from itself.
          RapidItem parent = context;
          if (context is Routine)
          {
            parent = context.Parent;
          }
          else if (context is Instruction)
          {
            parent = context.Parent.Parent;
          }
          else if (context is InstructionArgument)
          {
            parent = context.Parent.Parent.Parent;
          }
          
          while (parent != null && !(parent is Module))
          {
            parent = parent.Parent;
          }

          foreach (Variable variable in Variables)
          {
            if (variable.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
              // && binds tighter than ||, so a non-local variable matches for any context, and a
              // local one only when context is non-null and its module is this one. The first
              // variable whose name matches (ignoring case) and passes this test is returned.
              if (!variable.Local || context!=null && 
                parent.Equals(this))
              {
                return variable;
              }
            }
          }
          
          return null;
        }


        /// <summary>
        /// Gets a specific routine by specifying its name
        /// </summary>
        public Routine GetRoutine(string name)
        {
          // A null name returns null at once; otherwise the first routine whose name matches,
          // ignoring case, is returned.
          if (name == null)
          {
            return null;
          }
          foreach (Routine routine in Routines)
          {
            if (routine.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
              return routine;
            }
          }
          return null;
        }

        public Routine GetRoutine(int index)
        {
          // Any index out of range, including a negative one, gives null rather than an exception.
          if (index >= 0 && index < m_lstRoutines.Count)
          {
            return m_lstRoutines[index];
          }
          return null;
        }

        /// <summary>
        /// Raised after the routine has left the list, so handlers already see the updated
        /// Routines.
        /// </summary>
        public event Handler<Module, Routine> RoutineDeleted;

        internal void DeleteRoutine(Routine routine)
        {
          // When routine is not in the list, Remove changes nothing, but the event is still
          // raised.
          m_lstRoutines.Remove(routine);
          if (RoutineDeleted != null)
          {
            RoutineDeleted(this, routine);
          }
        }

        /// <summary>
        /// Raised only after the new routine has been added and the list re-sorted.
        /// </summary>
        public event Handler<Module, Routine> RoutineAdded;

        internal void AddRoutine(Routine routine)
        {
          m_lstRoutines.Add(routine);
          // Sorting by start position keeps Routines[0] as the first routine in the text, which
          // GetContext and OnInserted treat as the end of the variable section.
          m_lstRoutines.Sort(new RapidItemComparer<Routine>());
          if (RoutineAdded != null)
          {
            RoutineAdded(this, routine);
          }
        }

        #endregion
    }
}
