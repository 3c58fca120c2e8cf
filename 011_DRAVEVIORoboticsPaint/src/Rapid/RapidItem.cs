//------------------------------------------------------------------------------
// 
// This is the principal base class for rapid programs providing indexing into the text of
// the rapid language for convenient API style usage. 
// 
//------------------------------------------------------------------------------
using System;
using System.Text;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using System.Collections;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    #region Base Class

	/// <summary>
    /// Base class for all RAPID classes. Provides basic functionality and data structure integrity.
    /// </summary>
	public abstract class RapidItem
    {
        private static volatile int s_ID = 0;
        
        private bool m_Valid;
        private Document m_Document;
        /// <summary>
        /// The area in the text of the program occupied by the RAPID item.
        /// </summary>
        public TextRange Range;
        private RapidItem m_Parent;

        /// <summary>
        /// This method parses the item referenced by the range object using the passed parser.
        /// </summary>
        /// <param name="parser">Parser used for tokeninzing the RAPID program text.</param>
        /// <param name="range">Area that the item will be parsed from.</param>
        /// <returns>True if parsing succeeded else returns false.</returns>
        internal abstract bool Parse(Parser parser, ref TextRange range);
        
		#region Properties
        /// <summary>
        /// Indicates that the property is valid or not, and can be used or not.
        /// </summary>
        public bool Valid
        {
            get { return m_Valid; }
        }
        /// <summary>
        /// Sets the validity of the RapidItem.
        /// </summary>
        /// <param name="value">Flag to indicate validity</param>
        internal virtual void SetValid(bool value)
        {
            m_Valid = value;
        }
		/// <summary>
		/// Reference to the document that owns this item.
		/// </summary>
    	public Document Document { get { return m_Document; } }
        /// <summary>
        /// Parent of the object to link together the RAPID code structure.
        /// </summary>
        public RapidItem Parent { get { return m_Parent; } }
        /// <summary>
        /// Every item starts valid with the empty range TextRange.None until Parse sets its range.
        /// The parent link is set only here.
        /// </summary>
        internal RapidItem(Document document, RapidItem parent)
        {
            m_Document = document;
			Range = TextRange.None;
            m_Parent = parent;
            m_Valid=true;
        }

        /// <summary>
        /// Gets a value indicating whether the underlying RAPID item is read only.
        /// </summary>
        public virtual bool ReadOnly { get { return (Parent != null) ? Parent.ReadOnly : false; } }    
		#endregion        

        #region Handlers
        /// <summary>
        /// RapidItem changed event
        /// </summary>
        public event Handler<RapidItem> Changed;
        /// <summary>
        /// Raises Changed on this item and then on every ancestor, always passing the item that
        /// changed, so a handler on the root hears about any descendant. Exceptions from handlers
        /// are logged, not thrown. If this item's own handler throws, the ancestors are not
        /// notified.
        /// </summary>
        internal void Fire_Changed(RapidItem target)
        {
            try
            {
                if (Changed != null)
                    Changed(target);
                try
                {
                    if (Parent != null)
                        Parent.Fire_Changed(target);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }
        #endregion

        #region Context
        internal virtual RapidItem GetContext(TextPosition position, out TextRange range)
        {
            // Start is inclusive and End is exclusive, so a position exactly at End belongs to
            // whatever follows.
            if (Range.Start <= position && Range.End > position)
            {
                range = Range;
                return this;
            }
            else
            {
                range = TextRange.None;
                return null;
            }
        }
        #endregion
        #region Deletion

        internal virtual bool OnDeleted(TextRange range)
        {
           return OnDeleted(range, ref Range,this.Document);
        }

        /// <summary>
        /// Moves rangeToUpdate to account for deleted text. Returns false when the deletion cannot
        /// touch the range, and callers then skip their child items. True means the range may have
        /// moved or shrunk.
        /// </summary>
        internal static bool OnDeleted(TextRange rangeDeleted, ref TextRange rangeToUpdate,Document document)
        {
            TextPosition start = TextRange.StartOf(rangeDeleted);
            TextPosition end = TextRange.EndOf(rangeDeleted);

            if (start > rangeToUpdate.End)
                return false;

            // ignore changes entirely on a line prior to this one
            if (start.Line == end.Line && rangeToUpdate.Start.Line > start.Line)
                return false;
            


            if (end.Line < rangeToUpdate.Start.Line) // changes occurred on a line before this one
            {
                rangeToUpdate.Start.Line -= (end.Line - start.Line);
                rangeToUpdate.End.Line -= (end.Line - start.Line);
            }
            else
            {
                // A Start inside the deleted text collapses to where the deletion began.
                if (rangeDeleted.Contains(rangeToUpdate.Start))
                    rangeToUpdate.Start = start;
                else if (end < rangeToUpdate.Start) // change occurs before start
                {
                    // Deletion ending earlier on Start's line. For a deletion within one line,
                    // Start also moves left by its width: removing columns 4 to 7 moves Start from
                    // column 10 to 7.
                    if (end.Line == rangeToUpdate.Start.Line) // same line
                        rangeToUpdate.Start.Column -= (end.Column - start.Column);
                    rangeToUpdate.Start.Line -= (end.Line - start.Line);
                }


                // End follows the same rules. A deletion that swallows End pulls End back to the
                // deletion start, which can leave a zero-length range.
                if (rangeDeleted.Contains(rangeToUpdate.End))
                    rangeToUpdate.End = start;
                else if (end < rangeToUpdate.End) // change occurs before start
                {
                    if (end.Line == rangeToUpdate.End.Line) // same line
                        rangeToUpdate.End.Column -= (end.Column - start.Column);
                    if (end.Line != start.Line)
                        rangeToUpdate.End.Line -= (end.Line - start.Line);
                }
            }

            return true;
        }
        #endregion
        #region Insertion
        internal virtual bool OnInserted(TextRange range)
        {
            return OnInserted(range, ref Range,this.Document);
        }

        // this method updates a range based on an insertion of a range of text
        // this method utilizes line length information to accurately determine relative positions
        // of ranges when updates occur.
        internal static bool OnInserted(TextRange rangeInserted, ref TextRange rangeToUpdate)
        {
            TextPosition start = TextRange.StartOf(rangeInserted);
            TextPosition end = TextRange.EndOf(rangeInserted);

            if (start > rangeToUpdate.End)
                return false;
          
            if (start.Line == end.Line)
            {
                // same line changes but line before the range that needs updated
                // other code works because the lines MUST contain some information
                if (rangeToUpdate.Start.Line > start.Line)
                    return false;
                
                // same line changes when the range being updated doesn't occur on that line
                if (rangeToUpdate.Start.Line != start.Line && rangeToUpdate.End.Line != start.Line)
                    return true;
            }


            // Insertion wholly before Start. Both ends shift the same way as in the three-argument
            // overload below.
            if (end < rangeToUpdate.Start)  
            {
                rangeToUpdate.Start.Line += (end.Line - start.Line);
                rangeToUpdate.End.Line += (end.Line - start.Line);
                if (end.Line == rangeToUpdate.Start.Line) // same line
                    rangeToUpdate.Start.Column += (end.Column - start.Column);
                if (end.Line == rangeToUpdate.End.Line) // same line
                    rangeToUpdate.End.Column += (end.Column - start.Column);
            }
            else
            {
                if (start < rangeToUpdate.Start)
                {
                    if (start.Line == rangeToUpdate.Start.Line) // same line
                        rangeToUpdate.Start.Column += (end.Column - start.Column);
                    rangeToUpdate.Start.Line += (end.Line - start.Line);
                }
                else if (start == rangeToUpdate.Start)
                {
                    if (start.Line == rangeToUpdate.Start.Line) // same line
                        rangeToUpdate.Start.Column += (end.Column - start.Column);
                    rangeToUpdate.Start.Line += (end.Line - start.Line);
                }

                if (start < rangeToUpdate.End)
                {
                    if (start.Line == rangeToUpdate.End.Line) // same line
                        rangeToUpdate.End.Column += (end.Column - start.Column);
                    rangeToUpdate.End.Line += (end.Line - start.Line);

                }
                else if (start == rangeToUpdate.End)
                {
					// Text inserted exactly at End is taken in: End moves to the insertion's end,
					// so typing at the end of an item extends it.
					rangeToUpdate.End = end;
				}
            }

            // reverse update of zero length range
            // Variable type string:  <EXP> becomes S<EXP>
            if (rangeToUpdate.Start == rangeToUpdate.End && rangeToUpdate.Start == start)
            {
                rangeToUpdate.End = end;
            }

			return true;
		}

        /// <summary>
        /// Updates rangeToUpdate for inserted text. It also reads lines from document, so an edit
        /// at either end of the range snaps that end to the surrounding word. Returns false when
        /// the insertion starts after the range, or is a single-line edit on a line before it, so
        /// callers skip their children.
        /// </summary>
        internal static bool OnInserted(TextRange rangeInserted, ref TextRange rangeToUpdate,Document document)
        {                        
            TextPosition start = TextRange.StartOf(rangeInserted);
            TextPosition end = TextRange.EndOf(rangeInserted);

            if (start > rangeToUpdate.End)
                return false;

            // ignore changes entirely on a line prior to this one
            if (start.Line == end.Line && rangeToUpdate.Start.Line > start.Line)
                return false;

            // Both ends shift by the added line breaks, and an end that sat on the insertion's
            // line moves right by the inserted width. Lines are shifted before the column test, so
            // the test compares against end.Line, where the text after the insertion now sits.
            // Inserting from (4,2) to (6,3) moves a Start at (4,6) to (6,7).
            if (end < rangeToUpdate.Start)  
            {
                rangeToUpdate.Start.Line += (end.Line - start.Line);
                rangeToUpdate.End.Line += (end.Line - start.Line);
                if (end.Line == rangeToUpdate.Start.Line) // same line
                    rangeToUpdate.Start.Column += (end.Column - start.Column);
                if (end.Line == rangeToUpdate.End.Line) // same line
                    rangeToUpdate.End.Column += (end.Column - start.Column);
            }
            else
            {
                // Captured before Start is moved below, since the comparison would no longer hold
                // afterwards. A zero-width range keeps its Start at the insertion point, so it
                // grows over the new text instead of being pushed past it.
                bool zeroWidth = rangeToUpdate.Start.Equals(rangeToUpdate.End);

                if (start < rangeToUpdate.Start)
                {
                    if (start.Line == rangeToUpdate.Start.Line) // same line
                        rangeToUpdate.Start.Column += (end.Column - start.Column);
                    rangeToUpdate.Start.Line += (end.Line - start.Line);
                }
                else if (!zeroWidth && start == rangeToUpdate.Start)
                {
                    if (start.Line == rangeToUpdate.Start.Line) // same line
                    {
                        string text = document.GetLine(rangeToUpdate.Start.Line);
                        // Start first moves right by the inserted width, then walks left over
                        // non-delimiter characters to the beginning of the word, never below
                        // column 1. If the line now reads "x, abcd;" and "ab" was typed where
                        // Start was (column 3), Start goes to 5 and walks back to 3, so the range
                        // covers "abcd".
                        rangeToUpdate.Start.Column += (end.Column - start.Column);

						//keep Routine's rangeToUpdated at the front of the start of the line
						while (rangeToUpdate.Start.Column > 1 && ",[];(){}:!=\"|\\".IndexOf(text[rangeToUpdate.Start.Column - 1]) == -1 && " \n\t\r".IndexOf(text[rangeToUpdate.Start.Column - 1]) == -1)
							rangeToUpdate.Start.Column--;
                    }


                    rangeToUpdate.Start.Line += (end.Line - start.Line);
                }

                if (start < rangeToUpdate.End)
                {
                    if (start.Line == rangeToUpdate.End.Line) // same line
                        rangeToUpdate.End.Column += (end.Column - start.Column);
                    rangeToUpdate.End.Line += (end.Line - start.Line);
                }
				else if (start == rangeToUpdate.End)
				{
					//find the delimiter for the end of the routine we are editing
					string text = document.GetLine(rangeToUpdate.End.Line);
					// Text typed at End pushes End forward to the next delimiter or whitespace, or
					// to the end of the line. Delimiters inside square brackets do not stop the
					// scan: starting at "[1,2];", End passes the comma and stops at the semicolon.
					int sqrBracket = 0; //refers to the '[' character
					while (true)
					{
						char currentCharacter = text[rangeToUpdate.End.Column];

						if (currentCharacter == '[')
							sqrBracket++;
						else if (currentCharacter == ']')
							sqrBracket--;
						else if ((",[];(){}:!=\"|\\".IndexOf(currentCharacter) != -1 && sqrBracket < 1) || (" \n\t\r".IndexOf(currentCharacter) != -1 && sqrBracket < 1))
							break;

						++rangeToUpdate.End.Column;
						if (rangeToUpdate.End.Column >= text.Length)
							break;
					}
				}               
            }
            // reverse update of zero length range
            // Variable type string:  <EXP> becomes S<EXP>
            if (rangeToUpdate.Start == rangeToUpdate.End && rangeToUpdate.Start == start)
            {
                rangeToUpdate.End = end;
            }

			return true;
		}
		#endregion

        #region Static Accessors
        /// <summary>
        /// Gets the instance InstructionArgument from the RapidItem passed in. Returns null if not found.
        /// </summary>
        /// <param name="item">Item to look for.</param>
        /// <returns>A reference to the instance InstructionArgument.</returns>
        public static InstructionArgument GetInstructionArgument(RapidItem item)
        {
            if (item == null)
                return null;

            if (item is InstructionArgument)
                return (item as InstructionArgument);

            // Climbs out of nested values to the item enclosing them, which is the argument if
            // there is one. Any other item yields its parent when that parent is an argument.
            while (item is RapidValue)
                item = item.Parent;

            if (item is InstructionArgument)
                return (item as InstructionArgument);

            return (item.Parent as InstructionArgument);
        }
        /// <summary>
        /// Gets the instance Variable from the RapidItem passed in. Returns null if not found.
        /// </summary>
        /// <param name="item">Item to look for.</param>
        /// <returns>A reference to the instance Variable.</returns>
		public static Variable GetVariable(RapidItem item)
		{
			if (item == null)
				return null;

			if (item is Variable)
				return (item as Variable);

			// Same climb as GetInstructionArgument, ending at a Variable instead.
			while (item is RapidValue)
				item = item.Parent;

			if (item is Variable)
				return (item as Variable);

			return (item.Parent as Variable);
		}

        /// <summary>
        /// Gets the instance Routine from the RapidItem passed in. Returns null if not found.
        /// </summary>
        /// <param name="item">Item to look for.</param>
        /// <returns>A reference to the instance Routine.</returns>
        public static Routine GetRoutine(RapidItem item)
        {
            if (item == null)
                return null;

            if (item is Routine)
                return (item as Routine);
            else if (item is Instruction)
                return (item.Parent as Routine);

            // A value climbs to its argument, then goes from argument to instruction to routine.
            // Items of any other kind give null.
            while (item is RapidValue)
                item = item.Parent;
            if (item is InstructionArgument)
            {
                Instruction instruction=(item.Parent as Instruction);
                if (instruction == null)
                    return null;
                return (instruction.Parent as Routine);
            }
            return null;

        }

        /// <summary>
        /// Returns the outermost value enclosing item, or item itself when its parent is not a
        /// value. item must not be null.
        /// </summary>
        public static RapidValue TopRapidValue(RapidValue item)
        {
            while (item.Parent is RapidValue)
            {
                item = item.Parent as RapidValue;
            }
            return item;
        }
		#endregion
	}
    #endregion

    #region Instruction
    //------------------------------------------------------------------------------
	/// <summary>
	/// Encapsulates a RAPID instruction and provides a programming API for creating and modifying instructions.
	/// </summary>
	//------------------------------------------------------------------------------
	public class Instruction : RapidItem
	{
		
		/// <summary>
		/// Separator between arguments, prefix of optional arguments, and end of every instruction.
		/// Parsing fails without the terminator.
		/// </summary>
		const char _ArgumentSeperator=',';
		const char _ArgumentOptionalIndicator='\\';
		const char _InstructionTermiator=';';
	    

		private InstructionType m_InstructionType;
		/// <summary>
		/// Kept in the order the instruction type lists its arguments. The search in
		/// AddOptionalArgument depends on that order.
		/// </summary>
		private List<InstructionArgument> m_lstArguments;

        /// <summary>
        /// The instance instruction type representation.
        /// </summary>
        public InstructionType InstructionType { get { return m_InstructionType; } }
		/// <summary>
        /// Gets a read-only collection of arguments for the instruction.
		/// </summary>
		public IList<InstructionArgument> Arguments
		{
			get			
			{
				// A read-only wrapper over the live list: it reflects later updates, but callers
				// cannot change it.
				return m_lstArguments.AsReadOnly();
			}	
		}
        /// <summary>
        /// Gets the name of the instruction.
        /// </summary>
		public string Name { get { return m_InstructionStatement.Text; } }        

        /// <summary>
        /// Gets the instruction's name as it stands in the code, with its range.
        /// </summary>
        public RapidText Statement { get { return m_InstructionStatement; } }

		private RapidText m_InstructionStatement;

		#region Constructor

        internal Instruction(Document document, RapidItem parent, InstructionType instructionType)
			: base(document,parent)
		{
			m_InstructionType = instructionType;
			m_InstructionStatement = new RapidText(document, this,TextRange.None);
			m_lstArguments = new List<InstructionArgument>();
		}
        #endregion
		#region Methods

        /// <summary>
        /// Method to parse the current instruction.
        /// </summary>
        /// <param name="parser">Parser for tokenizing the RAPID code.</param>
        /// <param name="rangeInstruction">Range of the instruction in the RAPID code base.</param>
        internal override bool Parse(Parser parser, ref TextRange rangeInstruction)
        {
            return ParseInstruction(parser,ref rangeInstruction,ref m_lstArguments);
        }

        /// <summary>
        /// rangeInstruction holds the end of the last accepted token, while range is the read
        /// cursor, so an absent argument rewinds range to it. Returns false on a name mismatch, on
        /// a missing required argument with no matching alternative, or on a missing terminator.
        /// </summary>
        private bool ParseInstruction(Parser parser,ref TextRange rangeInstruction,ref List<InstructionArgument> lstArguments)
        {
            TextRange range = new TextRange(rangeInstruction);
            if (!m_InstructionStatement.Parse(parser,ref range))
                return false;
            if (!parser.TokenEqualsNoCase(m_InstructionType.Name))
                return false;
            // Cleared only after the name matches, so an attempt on a different instruction leaves
            // the list as it was.
            lstArguments.Clear();
            
            Range.Start = range.Start;
            rangeInstruction = range;
            
            foreach (InstructionArgumentType argType in m_InstructionType.Arguments)
            {
                

                InstructionArgument argCurrent = new InstructionArgument(this.Document,this,argType);
                if (!argCurrent.Parse(parser, ref range))
                {
                    if (argType.Optional)
                    {
                        range = rangeInstruction;
                    }
                    else
                    {
                        // Alternative 0 means the argument has no alternative. Otherwise another
                        // argument type with the same Argument number may stand in for it.
                        if (argType.Alternative == 0)
                            return false;
                        bool hasAlternative=false;
                        foreach(InstructionArgumentType alternativeType in m_InstructionType.Arguments)
                        {
                            if(alternativeType.Name!=argType.Name && alternativeType.Argument==argType.Argument)
                            {
	                        
                                InstructionArgument altArg=new InstructionArgument(this.Document,this,alternativeType);
                                TextRange altRange=new TextRange(range);
	                            if(altArg.Parse(parser,ref altRange))
                                {
                                    hasAlternative=true;
                                    break;
                                }
                            }
                        }
                        if(!hasAlternative)
                            return false;
                    }
                }
                else
                {                                        
                    lstArguments.Add(argCurrent);
                    rangeInstruction = range;
                }
                // Without a separator the peeked token is given back, so the next argument or the
                // terminator check reads it again.
                parser.NextToken(this.Document, ref range);
                if (!parser.TokenEquals(_ArgumentSeperator))
                    range = rangeInstruction;
                
            }

            // Range.End is set only once the terminator follows the last argument.
            parser.NextToken(this.Document, ref range);
            if (!parser.TokenEquals(_InstructionTermiator))
                return false;

            rangeInstruction = range;
            Range.End = range.End;
            return true;
        }

        /// <summary>
        /// Arguments are searched first, so the innermost item under position wins. Only then does
        /// the instruction itself match.
        /// </summary>
        internal override RapidItem GetContext(TextPosition position, out TextRange range)
        {
			range = TextRange.None;

            RapidItem found;
            foreach (InstructionArgument arg in m_lstArguments)
            if ((found = arg.GetContext(position, out range)) != null)
                return found;

            return base.GetContext(position, out range);
        }

        /// <summary>
        /// When the instruction's range is unaffected, its arguments are not visited either.
        /// </summary>
        internal override bool OnDeleted(TextRange range)
        {
            if(!base.OnDeleted(range))
                return false;

			foreach (InstructionArgument argument in Arguments)
                argument.OnDeleted(range);

			UpdateInstruction();
			return true;
		}

        internal override bool OnInserted(TextRange range)
        {
            if(!base.OnInserted(range))
                return false;

			m_InstructionStatement.OnInserted(range);
			foreach (InstructionArgument Arg in Arguments)
                Arg.OnInserted(range);

			// Reparses after positions have moved, so arguments created or destroyed by the edit
			// are picked up.
			UpdateInstruction();
			return true;
		}

        // updates the instruction to account for changes
        // while keeping the order of the arguments natural to the source code.
		private void UpdateInstruction()
		{
			bool instructionChanged = false;
			List<InstructionArgument> newArgs;

			// Reparse from the instruction's start with an empty range into a fresh list. If that
			// parse fails, m_lstArguments is untouched and no event fires.
			TextRange newIstrRange = new TextRange(Range);
			newIstrRange.End = newIstrRange.Start;
			newArgs = new List<InstructionArgument>();

			
			if (ParseInstruction(new Parser(), ref newIstrRange, ref newArgs))
			{
				// find deleted arguments and remove them
				for (int i = m_lstArguments.Count - 1; i >= 0; --i)
				{
					// Contains uses Equals, so matching old and new arguments follows
					// InstructionArgument's equality. Walking backwards keeps RemoveAt from
					// skipping entries.
					if (!newArgs.Contains(m_lstArguments[i]))
					{
						m_lstArguments.RemoveAt(i);
						instructionChanged = true;
					}
				}
				// find inserted arguments and remove them from the new list
				for (int i = newArgs.Count - 1; i >= 0; --i)
				{
					if (m_lstArguments.Contains(newArgs[i]))
					{
						newArgs.RemoveAt(i);
					}
				}
				// merge new arguments into the list and resort them
				foreach (InstructionArgument arg in newArgs)
				{
					// index counts the type slots, up to and including this argument's own slot,
					// that already hold an argument. For types A, B, C, D with A and D present, a
					// new C gets index 1 and lands between A and D.
					int index = 0;
					for (int ity = 0; ity < m_InstructionType.Arguments.Length; ity++)
					{
						for (int itx = 0; itx < m_lstArguments.Count; itx++)
						{
							if (m_lstArguments[itx].ArgumentType.Name.Equals(
								m_InstructionType.Arguments[ity].Name, StringComparison.OrdinalIgnoreCase))
							{
								index++;
								break;
							}
						}
						if (m_InstructionType.Arguments[ity].Name.Equals(
							arg.Name.Text, StringComparison.OrdinalIgnoreCase))
							break;
					}
                    m_lstArguments.Insert(index, arg);
					instructionChanged = true;
				}
			}

			// Fires only when arguments were added or removed. Edits that only move positions
			// raise no event.
			if (instructionChanged)
				Fire_Changed(this);
        }

		#endregion
		#region Convenience Methods

        /// <summary>
        /// This method returns the text of the instruction.
        /// </summary>
        /// <returns>String format of the instruction.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Name);
            builder.Append(' ');
            bool firstRun = true;
            foreach (InstructionArgument arg in Arguments)
            {
                // A comma goes before each non-optional argument except the first, and optional
                // arguments get none. An optional first argument still clears firstRun, so a
                // required one after it gets a comma.
                if (!arg.Optional && !firstRun)
                    builder.Append(_ArgumentSeperator);
                else
                    firstRun = false;
                builder.Append(arg.ToString());
            }
            builder.Append(_InstructionTermiator);
            return builder.ToString();
        }

        /// <summary>
        /// Adds an optional argument of the instruction to the underlying text.
        /// </summary>
        /// <param name="argument">The argument type to add.</param>
        /// <returns>True if the addition occurred, false otherwise.</returns>
		public bool AddOptionalArgument(InstructionArgumentType argument)
		{
			if (argument == null) return false;
			if (!argument.Optional) return false;

			// check if it is already there ?
			foreach (InstructionArgument arg in m_lstArguments)
				if (arg.Name.Equals(argument.Name)) return false;
			
			// Builds \Name:=<EXP> for a valued argument, or just \Name for a switch or an argument
			// with no type.
			StringBuilder newText = new StringBuilder();
			newText.Append(_ArgumentOptionalIndicator);
			newText.Append(argument.Name);
			if (argument.Type.Length > 0
				&& !argument.Type.Equals("switch", StringComparison.OrdinalIgnoreCase))
			{
				newText.Append(":=");
				newText.Append("<EXP>");
			}
			
			// check other named args to see if there is one with the Argument number that we can replace
			foreach (InstructionArgument arg in m_lstArguments)
			{
				// A present argument that shares the Argument number is replaced in place instead
				// of adding a second one beside it.
				if (arg.ArgumentType.Argument == argument.Argument)
				{
					TextRange range = arg.Range;
					this.Document.Replace(range, newText.ToString());
					return true;
				}
			}


			// need to find a point to insert into so get the prev argument
			// and the followon argument to verify that the insertion is valid.
			InstructionArgument followArgument = null;
			// Insertion point used when no earlier argument is present: right after the
			// instruction name.
			TextPosition insertionPosition = m_InstructionStatement.Range.End;
			int insertIndex = -1;

			int iType = 0;

			foreach (InstructionArgumentType nextArgument in m_InstructionType.Arguments)
			{
				// Searching from iType onward relies on the list being in type order.
				// insertionPosition ends up after the last present argument that comes before the
				// new one in the type's order.
				for (int iArg = iType; iArg < m_lstArguments.Count; ++iArg)
				{
					if (nextArgument.Name.Equals(m_lstArguments[iArg].ArgumentType.Name, StringComparison.OrdinalIgnoreCase))
					{
						iType = iArg;
						insertIndex = iArg;
						insertionPosition = m_lstArguments[iArg].Range.End;
						break;
					}
				}
				if (nextArgument.Name.Equals(argument.Name, StringComparison.OrdinalIgnoreCase))
				{
					followArgument = new InstructionArgument(this.Document,this,nextArgument);
					break;
				}
			}



			// The instruction type does not list this argument.
			if (followArgument == null) return false;


			if (insertIndex == -1 && m_lstArguments.Count > 0) // they are all optionals
				newText.Append(_ArgumentSeperator);
			
			TextRange addedRange;
			this.Document.Insert(insertionPosition, newText.ToString(), out addedRange);
			
			addedRange.Start = Range.Start;
			addedRange.End = Range.Start;
			return true;
		}

        /// <summary>
        /// Removes an argument from the instruction.
        /// </summary>
        /// <param name="argument">The argument to remove.</param>
        /// <returns>True if removal occurred, false otherwise.</returns>
		public bool RemoveOptionalArgument(InstructionArgument argument)
		{
			if (argument == null) return false;
			if (!m_lstArguments.Contains(argument)) return false;
			if (!argument.Optional) return false;

			TextRange rangeDel = new TextRange(argument.Range);

			// check for delimiting comma applying to next optional argument
			if (Document.GetText(new TextRange(
				new TextPosition(rangeDel.End),
                new TextPosition(rangeDel.End.Line, rangeDel.End.Column + 1))).Equals(new string(_ArgumentSeperator, 1)))
			{
				// When a comma follows, the deletion is stretched toward the next argument in two
				// cases: a first argument followed by a required one, or a middle argument
				// followed by an optional one. Only the column changes, clamped at 0. In every
				// other case only the argument's own range is deleted.
				int iArg = m_lstArguments.IndexOf(argument);
				if (iArg == 0 && m_lstArguments.Count > 1)
				{
					// remove up to the start of the 2nd arg if it is not optional
					if (!m_lstArguments[1].Optional)
					{
						rangeDel.End.Column = m_lstArguments[1].Range.Start.Column - 1;
						if (rangeDel.End.Column < 0)
							rangeDel.End.Column = 0;
					}
				}
				else if (iArg > 0 && iArg < m_lstArguments.Count - 1)
				{
					if (m_lstArguments[iArg + 1].Optional)
					{	// remove to start of next optional arg
						rangeDel.End.Column = m_lstArguments[iArg + 1].Range.Start.Column - 1;
						if (rangeDel.End.Column < 0)
							rangeDel.End.Column = 0;
					}
				}

			}					

			this.Document.Delete(rangeDel);
			return true;
		}

        // alter the value of an instruction argument.
        /// <summary>
        /// Sets an argument of the instruction to the value specified.
        /// </summary>
        /// <param name="name">The argument type name to set.</param>
        /// <param name="value">A pre-tokenized expression to make the argument have as a value.</param>
        /// <returns>True if the value is set correctly, false otherwise.</returns>
		public bool SetArgument(string name, string value)
		{
			if (name.Length == 0)
				return false;

			if (value.Length == 0)
				return false;
			// Only an argument already present is changed, matched by its argument type's name
			// without regard to case, as GetArgumentName does. A missing one is not added, and
			// false is returned.
			foreach (InstructionArgument arg in m_lstArguments)
			{
				if (arg.ArgumentType.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					arg.Value.Value = value;
					return true;
				}
			}
			
			return false;
		}

        // Find the first argument in the list with a specifically named argument.
        // some argument will have generic names like expression so also use types as well.
        // Some are positional so they don't have a name but an expression value as an expression.

        /// <summary>
        /// Gets an argument of the instruction by the name of the argument type.
        /// </summary>
        /// <param name="name">The name of the argument type.</param>
        /// <returns>An instance of the argument type or null if not found.</returns>
		public InstructionArgument GetArgumentName(string name)
		{
			if (name.Length == 0)
				return null;

			// Matches the argument type's name, not the text written in the source. The first
			// match wins.
			foreach (InstructionArgument arg in m_lstArguments)
			{
				if (arg.ArgumentType.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
					return arg;
			}

			return null;
		}

        /// <summary>
        /// Gets an argument of the instruction by the type name of the argument type.
        /// </summary>
        /// <param name="typeName">The type name of the argument type.</param>
        /// <returns>An instance of the argument type or null if not found.</returns>
        public InstructionArgument GetArgumentType(string typeName)
		{
			if (typeName.Length == 0)
				return null;

			foreach (InstructionArgument arg in m_lstArguments)
			{
				if (arg.ArgumentType.Type.Equals(typeName, StringComparison.OrdinalIgnoreCase))
					return arg;
			}

			return null;
		}

        /// <summary>
        /// Gets an argument of the instruction by the index of the argument in the argument list.
        /// </summary>
        /// <param name="index">The zero based index of the argument.</param>
        /// <returns>An instance of the instruction argument or null if not found.</returns>
        public InstructionArgument GetArgument(int index)
		{
			// -1 selects the last argument. With three arguments it gives index 2, and with none
			// it fails the range check and returns null.
			if (index == -1)
				index = m_lstArguments.Count - 1;

			if (index < 0 || index >= m_lstArguments.Count)
				return null;

			return m_lstArguments[index];
		}

        /// <summary>
        /// Determines if the instruction currently has an instance of the named argument and it is set to a value.
        /// </summary>
        /// <param name="name">The name of the argument type, switches are automatically considered true.</param>
        /// <returns>True if the instance is set and present, false otherwise.</returns>
        public bool HasArgument(string name)
		{
			// True whenever an argument of that type name is present. Its value is not examined.
			return GetArgumentName(name) != null;
		}

        /// <summary>
        /// Gets the owner routine.
        /// </summary>
        public Routine Routine { get { return GetRoutine(this); } }

		#endregion
	}
    #endregion
}
