/*
 * Models one RAPID routine (procedure, function or interrupt) parsed from a Document's text, and
 * stores that text in memory. Routine.Parse reads the optional local marker and the keyword, then
 * the name, return type and parameters, then walks the body. Each instruction it parses goes into
 * the main, error or backward list. RoutineParameter reads each parameter, with its optional
 * marker and any '|' alternatives. After an edit, OnDeleted and OnInserted shift or drop
 * instructions, then ParseSector re-scans only the affected stretch and raises InstructionAdded or
 * InstructionDeleted. Memory keeps text as a list of lines and raises events after each insert or
 * delete.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Rapid.Internal;
namespace DRAVEVIO.Robotics.Paint.Rapid
{
	/// <summary>
	/// A parsed routine whose Range runs from its first token through its end keyword. Its
	/// instruction lists are filled by Parse and kept in step with later text edits.
	/// </summary>
	public class Routine : RapidItem
	{
		/// <summary>
		/// Which section of the body the parser is in. The error and backward keywords switch it,
		/// and each parsed instruction goes to the list for the current section.
		/// </summary>
		private enum BodyType
		{
			Instructions,
			ErrorHandler,
			BackwardHandler
		}

		private const string _Local = "local";

		private const string _ProcedureStart = "proc";

		private const string _ProcedureEnd = "endproc";

		private const string _InterruptStart = "int";

		private const string _InterruptEnd = "endint";

		private const string _FunctionStart = "func";

		private const string _FunctionEnd = "endfunc";

		private const string _ParametersStart = "(";

		private const string _ParametersEnd = ")";

		private const string _ErrorHandler = "error";

		private const string _BackwardHandler = "backward";

		/// <summary>
		/// Stays Procedure until Parse reads the routine keyword.
		/// </summary>
		private RoutineType m_RoutineType = RoutineType.Procedure;

		/// <summary>
		/// The header starts at the first token and ends after the parameter list, or after the
		/// name when there is none. The body ends where the first section keyword or the end
		/// keyword starts. The footer is the end keyword's range.
		/// </summary>
		private TextRange m_rangeHeader;

		private TextRange m_rangeFooter;

		private TextRange m_rangeBody;

		private bool m_bLocal;

		/// <summary>
		/// Parsed only for functions; procedures and interrupts keep an empty text with
		/// TextRange.None.
		/// </summary>
		private RapidText m_ReturnType;

		private RapidText m_Name;

		private List<RoutineParameter> m_lstParameters;

		private List<Instruction> m_lstInstructions;

		private List<Instruction> m_lstBackwardHandler;

		private List<Instruction> m_lstErrorHandler;

		public RoutineType RoutineType
		{
			get
			{
				return this.m_RoutineType;
			}
		}

		public TextRange Header
		{
			get
			{
				return this.m_rangeHeader;
			}
		}

		public TextRange Footer
		{
			get
			{
				return this.m_rangeFooter;
			}
		}

		public TextRange Body
		{
			get
			{
				return this.m_rangeBody;
			}
		}

		public bool Local
		{
			get
			{
				return this.m_bLocal;
			}
		}

		public string ReturnType
		{
			get
			{
				return this.m_ReturnType.Text;
			}
		}

		public string Name
		{
			get
			{
				return this.m_Name.Text;
			}
			set
			{
				this.m_Name.Text = value;
			}
		}

		/// <summary>
		/// Returns a new list on each call, so adding to it or removing from it leaves the
		/// routine's own list unchanged.
		/// </summary>
		public List<RoutineParameter> Parameters
		{
			get
			{
				return new List<RoutineParameter>(this.m_lstParameters);
			}
		}

		/// <summary>
		/// A copy as well. OnInserted and the index lookups loop over it, so the real list can
		/// change while they run.
		/// </summary>
		public List<Instruction> Instructions
		{
			get
			{
				return new List<Instruction>(this.m_lstInstructions);
			}
		}

		/// <summary>
		/// Raised when an edit drops an instruction from the main list, after it has been marked
		/// invalid.
		/// </summary>
		public event Handler<Routine, Instruction> InstructionDeleted;

		/// <summary>
		/// Exceptions thrown by subscribers are logged and swallowed, so a failing handler cannot
		/// stop the edit processing that called this.
		/// </summary>
		private void Fire_InstructionDeleted(Instruction instruction)
		{
			try
			{
				if (this.InstructionDeleted != null)
				{
					this.InstructionDeleted(this, instruction);
				}
			}
			catch (Exception exception)
			{
				Log.Exception(exception);
			}
		}

		/// <summary>
		/// Raised only from ParseSector, when a re-scan finds a main-body instruction not already
		/// listed.
		/// </summary>
		public event Handler<Routine, Instruction> InstructionAdded;

		internal Routine(Document document, RapidItem parent) : base(document, parent)
		{
			this.m_Name = new RapidText(document, this, TextRange.None);
			this.m_ReturnType = new RapidText(document, this, TextRange.None);
			this.m_lstParameters = new List<RoutineParameter>();
			this.m_lstInstructions = new List<Instruction>();
			this.m_lstErrorHandler = new List<Instruction>();
			this.m_lstBackwardHandler = new List<Instruction>();
		}

		/// <summary>
		/// Reads the first token from a copy of the caller's range, so a false return leaves
		/// rangeRoutine unchanged. Header, body and footer all start as copies of that first
		/// token's range and are narrowed by the sub-parsers. On success rangeRoutine is moved to
		/// the end keyword, so the caller continues after the routine. For example, "LOCAL PROC
		/// main()" sets Local, reads "proc" next, and parses a Procedure named main.
		/// </summary>
		internal override bool Parse(Parser parser, ref TextRange rangeRoutine)
		{
			TextRange range = new TextRange(rangeRoutine);
			parser.NextToken(this.Document, ref range);
			base.Range.Start = range.Start;
			this.m_rangeHeader = new TextRange(range);
			this.m_rangeFooter = new TextRange(range);
			this.m_rangeBody = new TextRange(range);
			if (parser.TokenEqualsNoCase("local"))
			{
				this.m_bLocal = true;
				parser.NextToken(this.Document, ref range);
			}
			else
			{
				this.m_bLocal = false;
			}
			if (parser.TokenEqualsNoCase("proc"))
			{
				this.m_RoutineType = RoutineType.Procedure;
				if (!this.ParseRoutine(parser, ref range))
				{
					return false;
				}
			}
			else if (parser.TokenEqualsNoCase("func"))
			{
				this.m_RoutineType = RoutineType.Function;
				if (!this.ParseFunction(parser, ref range))
				{
					return false;
				}
			}
			else if (parser.TokenEqualsNoCase("int"))
			{
				this.m_RoutineType = RoutineType.Interrupt;
				if (!this.ParseInterrupt(parser, ref range))
				{
					return false;
				}
			}
			else
			{
				// Any other token means this text is not a routine declaration.
				return false;
			}
			rangeRoutine = range;
			base.Range.End = range.End;
			return true;
		}

		/// <summary>
		/// Parses name, then the optional parameter list, then fixes the header end, then parses
		/// the body up to the procedure's end keyword.
		/// </summary>
		private bool ParseRoutine(Parser parser, ref TextRange rangeRoutine)
		{
			if (!this.m_Name.Parse(parser, ref rangeRoutine))
			{
				return false;
			}
			if (!this.ParseRoutineParameters(parser, ref rangeRoutine))
			{
				return false;
			}
			this.m_rangeHeader.End = rangeRoutine.End;
			if (!this.ParseRoutineBody(parser, ref rangeRoutine, "endproc"))
			{
				return false;
			}
			base.Range.End = rangeRoutine.End;
			return true;
		}

		/// <summary>
		/// Unlike a procedure, the return type comes before the name. For "FUNC num Add(num a)",
		/// the return type is "num" and the name is "Add".
		/// </summary>
		private bool ParseFunction(Parser parser, ref TextRange rangeFunction)
		{
			if (!this.m_ReturnType.Parse(parser, ref rangeFunction))
			{
				return false;
			}
			if (!this.m_Name.Parse(parser, ref rangeFunction))
			{
				return false;
			}
			if (!this.ParseRoutineParameters(parser, ref rangeFunction))
			{
				return false;
			}
			this.m_rangeHeader.End = rangeFunction.End;
			if (!this.ParseRoutineBody(parser, ref rangeFunction, "endfunc"))
			{
				return false;
			}
			base.Range.End = rangeFunction.End;
			return true;
		}

		/// <summary>
		/// Interrupts take no parameter list here, so the header ends right after the name.
		/// </summary>
		private bool ParseInterrupt(Parser parser, ref TextRange rangeInterrupt)
		{
			if (!this.m_Name.Parse(parser, ref rangeInterrupt))
			{
				return false;
			}
			this.m_rangeHeader.End = rangeInterrupt.End;
			if (!this.ParseRoutineBody(parser, ref rangeInterrupt, "endint"))
			{
				return false;
			}
			base.Range.End = rangeInterrupt.End;
			return true;
		}

		/// <summary>
		/// Reads the body one token at a time. The end keyword closes it. The error and backward
		/// keywords switch sections and fix the main body's end. A '!' skips to the next line. Any
		/// other token is re-read as an instruction. Text that is not an instruction is skipped,
		/// either to the next line or through the next ';', so one bad line does not stop the walk.
		/// </summary>
		private bool ParseRoutineBody(Parser parser, ref TextRange rangeRoutineBody, string endRoutine)
		{
			Routine.BodyType bodyType = Routine.BodyType.Instructions;
			TextRange range = new TextRange(rangeRoutineBody);
			// The body starts one column past the incoming start and is empty until something in
			// it is parsed.
			this.m_rangeBody.Start = range.Start;
			this.m_rangeBody.Start.Column++;
			this.m_rangeBody.End = this.m_rangeBody.Start;
			do
			{
				// Called before each token so the parser knows which line is being worked on.
				parser.ParsedLine(range.Start.Line);
				parser.NextToken(this.Document, ref range);
				if (parser.TokenEqualsNoCase(endRoutine))
				{
					// The body end is set only while still in the main section, so handler
					// sections never extend it.
					if (bodyType == Routine.BodyType.Instructions)
					{
						this.m_rangeBody.End = range.Start;
					}
					rangeRoutineBody = range;
					this.m_rangeFooter = range;
					return parser.Length > 0;
				}
				if (parser.TokenEqualsNoCase("error"))
				{
					if (bodyType == Routine.BodyType.Instructions)
					{
						this.m_rangeBody.End = range.Start;
					}
					bodyType = Routine.BodyType.ErrorHandler;
				}
				else
				{
					if (parser.TokenEqualsNoCase("backward"))
					{
						if (bodyType == Routine.BodyType.Instructions)
						{
							this.m_rangeBody.End = range.Start;
						}
						bodyType = Routine.BodyType.BackwardHandler;
						// In a do-while, continue jumps to the loop condition, so an empty token
						// still ends the loop.
						continue;
					}
					if (parser.TokenEquals('!'))
					{
						// Skips to column 0 of the next line, so the rest of a comment line is
						// ignored. This moves the body end in every section.
						range.Start.Line++;
						range.Start.Column = 0;
						this.m_rangeBody.End = range.Start;
						this.m_rangeBody.End.Column++;
						continue;
					}
					// Rewinds to the last committed position, so ParseInstruction reads the
					// instruction name itself.
					range = rangeRoutineBody;
					if (!this.ParseInstruction(parser, ref range, bodyType))
					{
						// Recovery looks at the parser's last token. For a comment or a known
						// keyword it jumps to the next line. Otherwise it skips tokens through ';'
						// or the end of text, so "Foo x;" with Foo unknown is skipped as one
						// statement.
						if (parser.StartsWith('!') || this.Document.Rapid.Keywords.IndexOf(parser.ToString().ToLower()) != -1)
						{
							range.Start.Line++;
							range.Start.Column = 0;
						}
						else
						{
							do
							{
								parser.NextToken(this.Document, ref range);
							}
							while (parser.Length > 0 && !parser.TokenEquals(';'));
						}
						// Commits the skipped position, so the next pass starts after the unparsed
						// text.
						rangeRoutineBody = range;
						if (bodyType == Routine.BodyType.Instructions)
						{
							this.m_rangeBody.End = range.Start;
							this.m_rangeBody.End.Column++;
						}
					}
					else
					{
						rangeRoutineBody = range;
						if (bodyType == Routine.BodyType.Instructions)
						{
							this.m_rangeBody.End = range.Start;
							this.m_rangeBody.End.Column++;
							rangeRoutineBody.End = range.End;
						}
					}
				}
			}
			while (parser.Length > 0);
			// The loop ends only when the parser returns an empty token, which means the text ran
			// out before the end keyword. So this returns false.
			return parser.Length > 0;
		}

		/// <summary>
		/// Looks ahead one token. Without "(" it returns true and leaves rangeRoutine untouched, so
		/// the routine simply has no parameters. Otherwise it parses one parameter, then reads one
		/// separator token, and repeats until ")" or the end of text. For "(num a, \num b)" it adds
		/// a, reads ",", adds optional b, then stops at ")". For "()" the first parse fails on ")"
		/// and the list stays empty.
		/// </summary>
		private bool ParseRoutineParameters(Parser parser, ref TextRange rangeRoutine)
		{
			TextRange rangeNextOption = new TextRange(rangeRoutine);
			parser.NextToken(this.Document, ref rangeNextOption);
			if (!parser.TokenEqualsNoCase("("))
			{
				return true;
			}
			RoutineParameter routineParameter = new RoutineParameter(this.Document, this);
			rangeRoutine = rangeNextOption;
			do
			{
				if (routineParameter.Parse(parser, ref rangeNextOption))
				{
					// A parameter that failed to parse is not added. The same object is reused for
					// the next attempt.
					this.m_lstParameters.Add(routineParameter);
					routineParameter = new RoutineParameter(this.Document, this);
				}
				rangeRoutine = rangeNextOption;
				parser.NextToken(this.Document, ref rangeNextOption);
			}
			while (parser.Length > 0 && !parser.TokenEqualsNoCase(")"));
			// Running out of text before ")" fails the whole routine parse.
			if (parser.Length == 0)
			{
				return false;
			}
			// Leaves rangeRoutine at ")" so the caller can end the header there.
			rangeRoutine = rangeNextOption;
			return true;
		}

		/// <summary>
		/// Looks ahead at the first token and lowercases it before the instruction-type lookup.
		/// When no type matches, or Instruction.Parse fails, it returns false and leaves
		/// rangeInstruction unchanged. The parser still holds the last token read, which
		/// ParseRoutineBody uses for recovery.
		/// </summary>
		private bool ParseInstruction(Parser parser, ref TextRange rangeInstruction, Routine.BodyType bodyType)
		{
			TextRange textRange = new TextRange(rangeInstruction);
			parser.NextToken(this.Document, ref textRange);
			string instructionName = parser.ToString().ToLower();
			InstructionType instructionType = this.Document.GetInstructionType(instructionName);
			if (instructionType != null)
			{
				// Starts again from before the name, so Instruction.Parse reads the whole
				// statement.
				textRange = rangeInstruction;
				Instruction instruction = new Instruction(this.Document, this, instructionType);
				if (instruction.Parse(parser, ref textRange))
				{
					switch (bodyType)
					{
					case Routine.BodyType.Instructions:
						this.m_lstInstructions.Add(instruction);
						break;
					case Routine.BodyType.ErrorHandler:
						this.m_lstErrorHandler.Add(instruction);
						break;
					case Routine.BodyType.BackwardHandler:
						this.m_lstBackwardHandler.Add(instruction);
						break;
					}
					rangeInstruction = textRange;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when the position lies outside the routine. Otherwise it asks the main
		/// instructions, then the parameters, then the error handler, then the backward handler.
		/// The first child that claims the position wins and sets range. If none does, it falls
		/// back to the RapidItem implementation.
		/// </summary>
		internal override RapidItem GetContext(TextPosition position, out TextRange range)
		{
			range = TextRange.None;
			if (!base.Range.Contains(position))
			{
				return null;
			}
			foreach (Instruction current in this.m_lstInstructions)
			{
				RapidItem context;
				if ((context = current.GetContext(position, out range)) != null)
				{
					return context;
				}
			}
			foreach (RoutineParameter parameter in this.m_lstParameters)
			{
				RapidItem context;
				if ((context = parameter.GetContext(position, out range)) != null)
				{
					return context;
				}
			}
			foreach (Instruction errorHandlerInstruction in this.m_lstErrorHandler)
			{
				RapidItem context;
				if ((context = errorHandlerInstruction.GetContext(position, out range)) != null)
				{
					return context;
				}
			}
			foreach (Instruction backwardHandlerInstruction in this.m_lstBackwardHandler)
			{
				RapidItem context;
				if ((context = backwardHandlerInstruction.GetContext(position, out range)) != null)
				{
					return context;
				}
			}
			return base.GetContext(position, out range);
		}

		/// <summary>
		/// Runs the base handling first and stops if that returns false. A delete that starts in
		/// the footer removes the whole routine from its parent, and this step relies on that
		/// parent being a Module. Otherwise it removes instructions lying wholly inside the deleted
		/// range and shifts the rest. It then adjusts the header, name, body and footer ranges and
		/// re-scans from the delete point, so text joined by the delete can form new instructions.
		/// </summary>
		internal override bool OnDeleted(TextRange range)
		{
			if (!base.OnDeleted(range))
			{
				return false;
			}
			if (this.m_rangeFooter.Contains(range.Start))
			{
				base.SetValid(false);
				(base.Parent as Module).DeleteRoutine(this);
				return true;
			}
			List<Instruction> deletedInstructions = new List<Instruction>();
			foreach (Instruction current in this.Instructions)
			{
				// An instruction only partly covered by the delete is kept and asked to adjust
				// itself.
				if (!range.Contains(current.Range.Start) || !range.Contains(current.Range.End))
				{
					current.OnDeleted(range);
					continue;
				}
				deletedInstructions.Add(current);
			}
			// Removal happens in a second pass, after every instruction has been examined.
			foreach (Instruction deletedInstruction in deletedInstructions)
			{
				deletedInstruction.SetValid(false);
				this.m_lstInstructions.Remove(deletedInstruction);
				this.Fire_InstructionDeleted(deletedInstruction);
			}
			RapidItem.OnDeleted(range, ref this.m_rangeHeader, base.Document);
			this.m_Name.OnDeleted(range);
			RapidItem.OnDeleted(range, ref this.m_rangeBody, base.Document);
			RapidItem.OnDeleted(range, ref this.m_rangeFooter, base.Document);
			// Widens the re-scan to the start of the next instruction, or to the body end when
			// none follows.
			int instructionAfter = this.GetInstructionAfter(range.Start);
			if (instructionAfter != -1)
			{
				range.End = this.GetInstruction(instructionAfter).Range.Start;
			}
			else
			{
				range.End = this.Body.End;
			}
			this.ParseSector(range);
			return true;
		}

		/// <summary>
		/// Before shifting anything, it checks whether the insert put a '!' in front of an
		/// instruction on the same line. For example, typing "!" at column 4 in front of an
		/// instruction that starts at column 4 makes the text from column 0 through column 5
		/// contain '!', so that instruction is invalidated. Valid instructions are shifted. The
		/// routine's ranges are shifted next, and ParseSector picks up any new instructions.
		/// Commented-out ones are removed last, each raising InstructionDeleted.
		/// </summary>
		internal override bool OnInserted(TextRange range)
		{
			if (!base.OnInserted(range))
			{
				return false;
			}
			List<Instruction> commentedOut = new List<Instruction>();
			foreach (Instruction current in this.Instructions)
			{
				if (range.Start.Line == current.Range.Start.Line && range.Start.Column <= current.Range.Start.Column)
				{
					string text = base.Document.GetText(new TextRange(new TextPosition(range.Start.Line, 0), new TextPosition(range.Start.Line, current.Range.Start.Column + 1)));
					if (text.IndexOf('!') != -1)
					{
						current.SetValid(false);
						commentedOut.Add(current);
					}
				}
				if (current.Valid)
				{
					current.OnInserted(range);
				}
			}
			RapidItem.OnInserted(range, ref this.m_rangeHeader, base.Document);
			this.m_Name.OnInserted(range);
			RapidItem.OnInserted(range, ref this.m_rangeBody);
			RapidItem.OnInserted(range, ref this.m_rangeFooter, base.Document);
			this.ParseSector(range);
			foreach (Instruction commentedOutInstruction in commentedOut)
			{
				this.m_lstInstructions.Remove(commentedOutInstruction);
				this.Fire_InstructionDeleted(commentedOutInstruction);
			}
			return true;
		}

		private int GetInstructionAfter(TextPosition position)
		{
			int index = 0;
			foreach (Instruction current in this.Instructions)
			{
				if (current.Range.Start > position)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		public int GetInstructionBefore(TextPosition position)
		{
			int index = -1;
			foreach (Instruction current in this.Instructions)
			{
				if (current.Range.Start > position)
				{
					return index;
				}
				index++;
			}
			return index;
		}

		public override string ToString()
		{
			return this.m_Name.Text;
		}

		/// <summary>
		/// An index of -1 returns the last instruction when the list is not empty. Callers that use
		/// -1 to mean "none" therefore check for it first, as OnDeleted and ParseSector do. Any
		/// other out-of-range index returns null.
		/// </summary>
		public Instruction GetInstruction(int index)
		{
			if (index == -1 && this.m_lstInstructions.Count > 0)
			{
				return this.m_lstInstructions[this.m_lstInstructions.Count - 1];
			}
			if (index < 0 || index >= this.m_lstInstructions.Count)
			{
				return null;
			}
			return this.m_lstInstructions[index];
		}

		/// <summary>
		/// Re-scans part of the body after an edit. Edits that start outside the body are ignored.
		/// The scan starts at the end of the preceding instruction, or at the body start. If the
		/// following instruction now has a '!' earlier on its line, it is removed and the scan runs
		/// up to it. If no instruction follows, the scan runs to the body end. Otherwise it keeps
		/// the edited range's own end.
		/// </summary>
		private void ParseSector(TextRange range)
		{
			int instructionBefore = this.GetInstructionBefore(range.Start);
			int instructionAfter = this.GetInstructionAfter(range.End);
			if (!this.m_rangeBody.Contains(range.Start))
			{
				return;
			}
			Parser parser = new Parser();
			TextRange textRange = new TextRange(range);
			if (instructionBefore != -1)
			{
				textRange.Start = this.GetInstruction(instructionBefore).Range.End;
			}
			else
			{
				textRange.Start = this.Body.Start;
			}
			if (instructionAfter != -1)
			{
				Instruction instruction = this.GetInstruction(instructionAfter);
				string line = base.Document.GetLine(instruction.Range.Start.Line);
				int commentColumn = line.IndexOf('!');
				if (commentColumn != -1 && commentColumn < instruction.Range.Start.Column)
				{
					instruction.SetValid(false);
					this.m_lstInstructions.Remove(instruction);
					try
					{
						if (this.InstructionDeleted != null)
						{
							this.InstructionDeleted(this, instruction);
						}
					}
					catch (Exception exception)
					{
						Log.Exception(exception);
					}
					textRange.End = instruction.Range.Start;
				}
			}
			else
			{
				textRange.End = this.Body.End;
			}
			// Nothing in this method changes bodyType, so every instruction found here goes to the
			// main list and raises InstructionAdded.
			Routine.BodyType bodyType = Routine.BodyType.Instructions;
			range = new TextRange(textRange.Start, textRange.Start);
			TextRange instructionRange = new TextRange(range);
			while (range.End < textRange.End)
			{
				// Saves the position before the token, so Instruction.Parse can start at the
				// instruction name. If the parse fails, the scan moves on by just this one token.
				instructionRange = range;
				parser.NextToken(this.Document, ref range);
				string text = parser.ToString().ToLower();
				if (this.Document.Rapid.InstructionTypes.ContainsKey(text))
				{
					string tokenLine = base.Document.GetLine(range.Start.Line);
					int tokenCommentColumn = tokenLine.IndexOf('!');
					// A token with a '!' before it on the same line counts as commented out and is
					// not parsed.
					if (tokenCommentColumn == -1 || tokenCommentColumn > range.Start.Column)
					{
						Instruction instruction = new Instruction(this.Document, this, this.Document.Rapid.InstructionTypes[text]);
						if (instruction.Parse(parser, ref instructionRange))
						{
							range = instructionRange;
							bool alreadyListed = false;
							// The scan can overlap instructions that are already listed. A
							// matching range means this one is already known, so it is not added
							// twice.
							foreach (Instruction current in this.m_lstInstructions)
							{
								if (current.Range.Equals(instruction.Range))
								{
									alreadyListed = true;
									break;
								}
							}
							if (!alreadyListed)
							{
								switch (bodyType)
								{
								case Routine.BodyType.Instructions:
									this.m_lstInstructions.Add(instruction);
									try
									{
										if (this.InstructionAdded != null)
										{
											this.InstructionAdded(this, instruction);
										}
									}
									catch (Exception exception)
									{
										Log.Exception(exception);
									}
									break;
								case Routine.BodyType.ErrorHandler:
									this.m_lstErrorHandler.Add(instruction);
									break;
								case Routine.BodyType.BackwardHandler:
									this.m_lstBackwardHandler.Add(instruction);
									break;
								}
							}
							range = instructionRange;
						}
					}
					// Re-sorts after each instruction-type token, so GetInstructionBefore and
					// GetInstructionAfter keep seeing the list in text order.
					this.m_lstInstructions.Sort(new RapidItemComparer<Instruction>());
				}
			}
		}
	}
	/// <summary>
	/// One routine parameter: an optional '\' marker, a type, a name, and any alternatives joined
	/// by '|'. For "\num a | num b" the result is Optional true, Type num, Name a, plus one
	/// alternative with Type num and Name b.
	/// </summary>
	public class RoutineParameter : RapidItem
	{
		private const string _Optional = "\\";

		private const string _ParametersAlternative = "|";

		private const string _ParametersEnd = ")";

		private bool m_bOptional;

		private RapidText m_Type;

		private RapidText m_Name;

		/// <summary>
		/// Filled only on the top-level parameter; alternatives are parsed with inner set and never
		/// collect their own.
		/// </summary>
		private List<RoutineParameter> m_lstAlternatives;

		public bool Optional
		{
			get
			{
				return this.m_bOptional;
			}
		}

		public string Type
		{
			get
			{
				return this.m_Type.Text;
			}
		}

		public string Name
		{
			get
			{
				return this.m_Name.Text;
			}
		}

		public List<RoutineParameter> Alternatives
		{
			get
			{
				return new List<RoutineParameter>(this.m_lstAlternatives);
			}
		}

		internal RoutineParameter(Document document, RapidItem parent) : base(document, parent)
		{
			this.m_lstAlternatives = new List<RoutineParameter>();
			this.m_Type = new RapidText(document, this, TextRange.None);
			this.m_Name = new RapidText(document, this, TextRange.None);
		}

		/// <summary>
		/// Top-level parse, so alternatives after '|' are allowed.
		/// </summary>
		internal override bool Parse(Parser parser, ref TextRange rangeParameter)
		{
			return this.ParseParameter(parser, ref rangeParameter, false);
		}

		/// <summary>
		/// The first token is read as a look-ahead. A '\' marks the parameter optional. A ")" means
		/// the list has ended, so it returns false without moving rangeParameter. Any other token
		/// is rewound so it is read again as the type. rangeParameter only moves past names that
		/// parsed. The token that ends the '|' loop, such as "," or ")", is left for the caller to
		/// read.
		/// </summary>
		private bool ParseParameter(Parser parser, ref TextRange rangeParameter, bool inner)
		{
			TextRange textRange = new TextRange(rangeParameter);
			parser.NextToken(this.Document, ref textRange);
			if (parser.TokenEqualsNoCase("\\"))
			{
				this.m_bOptional = true;
			}
			else
			{
				if (parser.TokenEqualsNoCase(")"))
				{
					return false;
				}
				this.m_bOptional = false;
				textRange = rangeParameter;
			}
			base.Range.Start = textRange.Start;
			if (!this.m_Type.Parse(parser, ref textRange))
			{
				return false;
			}
			if (!this.m_Name.Parse(parser, ref textRange))
			{
				return false;
			}
			rangeParameter = textRange;
			if (!inner)
			{
				// Another look-ahead. Without a '|', the token is dropped because rangeParameter
				// was already committed above.
				parser.NextToken(this.Document, ref textRange);
				if (parser.TokenEqualsNoCase("|"))
				{
					RoutineParameter routineParameter = new RoutineParameter(this.Document, this);
					do
					{
						if (routineParameter.ParseParameter(parser, ref textRange, true))
						{
							rangeParameter = textRange;
							this.m_lstAlternatives.Add(routineParameter);
							routineParameter = new RoutineParameter(this.Document, this);
						}
						parser.NextToken(this.Document, ref textRange);
					}
					while (parser.Length > 0 && parser.TokenEqualsNoCase("|"));
				}
			}
			base.Range.End = rangeParameter.End;
			return true;
		}
	}
}
namespace DRAVEVIO.Robotics.Paint.Rapid.Storage
{
	/// <summary>
	/// Keeps document text in memory as a list of lines with no line terminators. Inserts and
	/// deletes edit that list and then raise the matching event with the affected range.
	/// </summary>
	public class Memory : IStorage
	{
		private List<string> m_lstLines = new List<string>();

		public event Handler<TextRange> TextInserted;

		public event Handler<TextRange> TextDeleted;

		public event Handler<TextRange, TextRange> TextReplaced;

		public Document Document
		{
			get;
			set;
		}

		public Memory(Document document)
		{
			this.Document = document;
		}

		/// <summary>
		/// Removes '\r', splits on '\n', and splices the pieces in at position. The first piece is
		/// joined to the target line at the column. Later pieces become new lines, and the original
		/// rest of the line moves to the end of the last piece. For line "abcd", inserting "X\nY"
		/// at column 2 gives "abX" and "Ycd", with a range from (L,2) to (L+1,1).
		/// </summary>
		public void Insert(TextPosition position, string text, out TextRange range)
		{
			range = default(TextRange);
			range.Start = position;
			range.End = position;
			// Empty text changes nothing and raises no event; the range is left empty at position.
			if (text.Length == 0)
			{
				return;
			}
			string textWithoutReturns = text.Replace("\r", "");
			string[] fragments = textWithoutReturns.Split(new char[]
			{
				'\n'
			});
			if (fragments.Length == 0)
			{
				return;
			}
			if (position.Line >= 0 && position.Line < this.m_lstLines.Count)
			{
				string restOfLine;
				if (position.Column < this.m_lstLines[position.Line].Length)
				{
					restOfLine = this.m_lstLines[position.Line].Substring(position.Column);
					this.m_lstLines[position.Line] = this.m_lstLines[position.Line].Substring(0, position.Column) + fragments[0];
				}
				else
				{
					restOfLine = string.Empty;
					this.m_lstLines[position.Line] += fragments[0];
				}
				int i = 1;
				while (i < fragments.Length)
				{
					this.m_lstLines.Insert(position.Line + i, fragments[i]);
					range.End.Line++;
					i++;
				}
				this.m_lstLines[position.Line + fragments.Length - 1] += restOfLine;
				if (fragments.Length > 1)
				{
					range.End.Column = fragments[fragments.Length - 1].Length;
				}
				else
				{
					range.End.Column = range.Start.Column + fragments[0].Length;
				}
			}
			else
			{
				// A position outside the existing lines appends each fragment as a new line. The
				// range ends at the end of the last fragment's line.
				for (int j = 0; j < fragments.Length; j++)
				{
					this.m_lstLines.Add(fragments[j]);
				}
				range.End.Line = this.m_lstLines.Count - 1;
				range.End.Column = fragments[fragments.Length - 1].Length;
			}
			this.Fire_TextInserted(range);
		}

		public void Delete(TextRange range)
		{
			if (range.Start.Line == 0 && range.End.Line == -1)
			{
				this.m_lstLines.Clear();
				this.Fire_TextDeleted(range);
				return;
			}
			if (this.m_lstLines.Count == 0)
			{
				return;
			}
			TextPosition start = TextRange.StartOf(range);
			TextPosition end = TextRange.EndOf(range);
			if (end.Line == start.Line)
			{
				if (this.m_lstLines[start.Line].Length > start.Column)
				{
					if (end.Column == -1)
					{
						this.m_lstLines[start.Line] = this.m_lstLines[start.Line].Substring(0, start.Column);
					}
					else
					{
						string text = this.m_lstLines[start.Line];
						text = text.Remove(start.Column, Math.Min(text.Length - start.Column, end.Column - start.Column));
						this.m_lstLines[start.Line] = text;
					}
					this.Fire_TextDeleted(range);
				}
				return;
			}
			int lastLine;
			if (end.Line < 0)
			{
				lastLine = this.m_lstLines.Count - 1;
			}
			else
			{
				lastLine = end.Line;
			}
			string restOfEndLine;
			if (end.Column < 0)
			{
				restOfEndLine = string.Empty;
			}
			else
			{
				restOfEndLine = this.m_lstLines[end.Line].Remove(0, end.Column);
			}
			int k = start.Line + 1;
			while (k <= lastLine)
			{
				// Always removes at start.Line + 1, because each removal shifts the following
				// lines up.
				this.m_lstLines.RemoveAt(start.Line + 1);
				k++;
			}
			this.m_lstLines[start.Line] = this.m_lstLines[start.Line].Substring(0, start.Column) + restOfEndLine;
			this.Fire_TextDeleted(range);
		}

		/// <summary>
		/// When the range is TextRange.All, the document's BlockParsing is held true while the
		/// delete and insert run. An empty range skips the delete, so this acts as a plain insert.
		/// An exception is logged rather than thrown, so BlockParsing is still reset. The returned
		/// range is then whatever Insert had set, or the default.
		/// </summary>
		public TextRange Replace(TextRange range, string text)
		{
			TextRange result;
			result = default(TextRange);
			if (range.Equals(TextRange.All) && this.Document != null)
			{
				this.Document.BlockParsing = true;
			}
			try
			{
				if (range.Start != range.End)
				{
					this.Delete(range);
				}
				this.Insert(TextRange.StartOf(range), text, out result);
			}
			catch (Exception exception)
			{
				Log.Exception(exception);
			}
			if (range.Equals(TextRange.All) && this.Document != null)
			{
				this.Document.BlockParsing = false;
			}
			return result;
		}

		/// <summary>
		/// A line index outside the store gives an empty string rather than an exception.
		/// </summary>
		public string GetText(int line)
		{
			if (line >= this.m_lstLines.Count || line < 0)
			{
				return string.Empty;
			}
			return this.m_lstLines[line];
		}

		/// <summary>
		/// Joins lines with "\r\n". An end column of -1 reads to the line end, and a negative start
		/// column reads the whole start line. A negative end line reads through the last line, and
		/// TextRange.All returns the whole text. For "abc", "def", "ghi", the range (0,1) to (2,2)
		/// gives "bc\r\ndef\r\ngh".
		/// </summary>
		public string GetText(TextRange range)
		{
			string result;
			int line = range.Start.Line;
			int lastLine = range.End.Line;
			if (line == lastLine)
			{
				if (range.End.Column == -1)
				{
					result = this.m_lstLines[line].Substring(range.Start.Column);
				}
				else
				{
					result = this.m_lstLines[line].Substring(range.Start.Column, range.End.Column - range.Start.Column);
				}
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				int lineIndex;
				if (lastLine < 0)
				{
					if (range.Equals(TextRange.All))
					{
						for (lineIndex = 0; lineIndex < this.m_lstLines.Count; lineIndex++)
						{
							if (lineIndex > 0)
							{
								stringBuilder.Append("\r\n");
							}
							stringBuilder.Append(this.m_lstLines[lineIndex]);
						}
						result = stringBuilder.ToString();
						return result;
					}
					lastLine = this.m_lstLines.Count - 1;
				}
				if (range.Start.Column < 0)
				{
					stringBuilder.Append(this.m_lstLines[line]);
				}
				else
				{
					stringBuilder.Append(this.m_lstLines[line].Substring(range.Start.Column));
				}
				stringBuilder.Append("\r\n");
				int i = line + 1;
				while (i < lastLine)
				{
					stringBuilder.Append(this.m_lstLines[i]);
					stringBuilder.Append("\r\n");
					i++;
				}
				if (range.End.Column < 0)
				{
					if (i < this.m_lstLines.Count)
					{
						stringBuilder.Append(this.m_lstLines[i]);
					}
				}
				else
				{
					stringBuilder.Append(this.m_lstLines[i].Substring(0, range.End.Column));
				}
				result = stringBuilder.ToString();
			}
			return result;
		}

		public int Lines
		{
			get
			{
				return this.m_lstLines.Count;
			}
		}

		/// <summary>
		/// Subscriber exceptions are logged and not passed on; the deletion has already been
		/// applied by then.
		/// </summary>
		private void Fire_TextDeleted(TextRange range)
		{
			try
			{
				if (this.TextDeleted != null)
				{
					this.TextDeleted(range);
				}
			}
			catch (Exception exception)
			{
				Log.Exception(exception);
			}
		}

		/// <summary>
		/// As with deletion, a failing subscriber is logged and cannot undo or interrupt the insert
		/// that was already made.
		/// </summary>
		private void Fire_TextInserted(TextRange range)
		{
			try
			{
				if (this.TextInserted != null)
				{
					this.TextInserted(range);
				}
			}
			catch (Exception exception)
			{
				Log.Exception(exception);
			}
		}
	}
}
