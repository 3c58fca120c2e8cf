/*
 * Parses a Rapid data declaration such as LOCAL CONST num c := 10; into an optional LOCAL scope, a
 * storage keyword, a data type, a name, an optional brace array length and an optional initial
 * value. Each part keeps its own text range, and text edits passed to OnInserted and OnDeleted go
 * to every part that exists. Equality and hashing use the name only, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public class Variable : RapidItem
    {
        /// <summary>
        /// LOCAL and the storage keywords are matched case-insensitively through TokenEqualsNoCase;
        /// the symbol constants below use TokenEquals.
        /// </summary>
        private const string _Local = "LOCAL";
        private const string _Const = "const";
        private const string _Var = "var";
        private const string _Pers = "pers";
        private const string _Assignment = ":=";

        private const char _VariableTerminator = ';';
        private const char _ArrayStart = '{';
        private const char _ArrayEnd = '}';

        private bool m_bLocal; //whether this variable has a scope, LOCAL
        private VariableType m_VariableType; //Const, Var, Pers
        private RapidText m_DefinitionType;//Variable, Value, Constant
        private RapidText m_DataType; //What type is this variable
        private RapidText m_Name; //Name of the variable
        private RapidValue m_Value; //initial value of the variable

        /// <summary>
        /// Stays null unless the declaration has a brace part, which is why the edit handlers check
        /// it.
        /// </summary>
        private RapidText m_arrayLength;


        private List<Variable> m_lstChildren;

        /// <summary>
        /// Parts start with TextRange.None ranges; m_Value stays null until an assignment is
        /// parsed.
        /// </summary>
        internal Variable(Document document, RapidItem parent)
            : base(document, parent)
        {
            m_DefinitionType = new RapidText(document, this, TextRange.None);
            m_DataType = new RapidText(document, this, TextRange.None);
            m_Name = new RapidText(document, this, TextRange.None);
            m_Value = null;
            m_bLocal = false; //assume no scope defined
            m_lstChildren = new List<Variable>();
        }

        public bool Array { get; private set; }

        public bool Local
        {
            get { return m_bLocal; }
        }

        public VariableType VariableType
        {
            get { return m_VariableType; }
        }

        public string DataType
        {
            get { return m_DataType.Text; }
        }

        public RapidText VarName
        {
            get { return m_Name; }
        }

        public string Name
        {
            get { return m_Name.Text; }
        }

        public RapidValue Value
        {
            get { return m_Value; }
        }

        //LOCAL CONST num c := 10

        internal override bool Parse(Parser parser, ref TextRange rangeVariable)
        {
            // Works on a copy, so rangeVariable changes only after the name has parsed and again
            // after the value.
            TextRange range = new TextRange(rangeVariable);

            if (!m_DefinitionType.Parse(parser, ref range))
            {
                return false;
            }
            // Taken from the first token, so the item's range begins at LOCAL when it is present.
            Range.Start = range.Start;

            if (parser.TokenEqualsNoCase(_Local))
            {
                m_bLocal = true;
                //move ahead to next token, which should be our definition type, and overwrite the last RapidText
                if (!m_DefinitionType.Parse(parser, ref range))
                {
                    return false;
                }
            }
            else
            {
                m_bLocal = false;
            }

            /*  Parse for a constant, then persistent, then variable.  **/
            if (parser.TokenEqualsNoCase(_Const))
            {
                m_VariableType = VariableType.Const;
            }
            else if (parser.TokenEqualsNoCase(_Pers))
            {
                m_VariableType = VariableType.Pers;
            }
            else if (parser.TokenEqualsNoCase(_Var))
            {
                m_VariableType = VariableType.Var;
            }
            else
            {
                // Any other token fails the parse, for example the num in LOCAL num x; where no
                // storage keyword follows LOCAL.
                return false;
            }

            /*  After the type, parse what kind of variable we have, bool, string, num etc. **/
            if (!m_DataType.Parse(parser, ref range))
            {
                return false;
            }
            // Captured right after the data type, lower-cased, and used later as the key into
            // Document.Rapid.DataTypes.
            var s = parser.ToString().ToLower();

            if (!m_Name.Parse(parser, ref range))
            {
                return false;
            }

            // A declaration without a value ends its range at the name.
            rangeVariable = range;
            Range.End = range.End;

            parser.NextToken(this.Document, ref range);

            if (parser.TokenEquals(_ArrayStart))
            {
                Array = true;
                parser.NextToken(this.Document, ref range);
                // The token after '{' is stored as the length without checking what it is; for num
                // a{10}; it covers 10, and '}' must follow.
                m_arrayLength = new RapidText(this.Document, this, range);
                parser.NextToken(this.Document, ref range);
                if (!parser.TokenEquals(_ArrayEnd))
                {
                    return false;
                }
                parser.NextToken(this.Document, ref range);
            }

            if (!parser.TokenEquals(_Assignment))
            {
                // With no assignment, the parse succeeds only on ';', so VAR num x; returns true
                // with m_Value left null.
                return parser.TokenEquals(_VariableTerminator);
            }

            // A known data type gives the value its descriptor; an unknown one passes null.
            if (this.Document.Rapid.DataTypes.ContainsKey(s))
            {
                m_Value = new RapidValue(this.Document, this, this.Document.Rapid.DataTypes[s]);
            }
            else
            {
                m_Value = new RapidValue(this.Document, this, null);
            }

            if (!m_Value.Parse(parser, ref range))
            {
                return false;
            }

            rangeVariable = range;
            Range.End = range.End;
            // Range.End was set from the value, so the terminating ';' read here lies outside the
            // item's range.
            parser.NextToken(this.Document, ref range);

            return parser.TokenEquals(_VariableTerminator);
        }

        public Variable this[int index]
        {
            get
            {
                // An index at or beyond Count returns null instead of throwing; a negative index
                // still reaches the list.
                if (m_lstChildren.Count <= index)
                {
                    return null;
                }
                else
                {
                    return m_lstChildren[index];
                }
            }
        }

        internal override bool OnDeleted(TextRange range)
        {
            // When the base rejects the edit, the parts keep their old ranges.
            if (!base.OnDeleted(range))
            {
                return false;
            }
            m_DefinitionType.OnDeleted(range);
            m_DataType.OnDeleted(range);
            if (m_arrayLength != null)
            {
                m_arrayLength.OnDeleted(range);
            }
            m_Name.OnDeleted(range);
            if (m_Value != null)
            {
                m_Value.OnDeleted(range);
            }
            return true;
        }

        internal override bool OnInserted(TextRange range)
        {
            if (!base.OnInserted(range))
            {
                return false;
            }
            m_DefinitionType.OnInserted(range);
            m_DataType.OnInserted(range);
            if (m_arrayLength != null)
            {
                m_arrayLength.OnInserted(range);
            }
            m_Name.OnInserted(range);
            if (m_Value != null)
            {
                m_Value.OnInserted(range);
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is Variable)
            {
                // Also matches a plain string, so a name can be compared against a Variable
                // directly; case is ignored either way.
                return (obj as Variable).Name.Equals(Name, StringComparison.OrdinalIgnoreCase);
            }
            else if (obj is string)
            {
                return (obj as string).Equals(Name, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so x and X hash alike.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        }

        public override string ToString()
        {
            // A non-local variable's text starts with a space, and the assignment is written
            // without spaces, as in name:=value; followed by ';'.
            return (m_bLocal ? _Local : "") + ' ' + m_DefinitionType.ToString() + ' ' + DataType + ' ' + Name +
                (m_Value != null ? _Assignment + m_Value.ToString() : "") + ';';
        }
    }
}
