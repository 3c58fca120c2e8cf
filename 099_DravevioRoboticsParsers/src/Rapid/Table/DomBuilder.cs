/*
 * A parse-tree listener that builds a small object model of Rapid code: a module, its routines,
 * the procedure calls in each routine, and the arguments of each call. Listener callbacks arrive
 * in tree order, so CurrentModule, CurrentRoutine and CurrentInstruction track the innermost open
 * element, and each new element is attached to the current one above it. The Enter methods for
 * constant, variable and persistent declarations are empty, so those declarations do not appear in
 * the model. Routines need a module entered first, and calls need a current routine.
 */
using System.Collections.Generic;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public class DomBuilder : RapidBaseListener
    {
        /// <summary>
        /// Each module declaration replaces this value, so only the most recently entered module is
        /// kept.
        /// </summary>
        public Module CurrentModule { get; set; }
        internal Routine CurrentRoutine { get; set; }
        internal Instruction CurrentInstruction { get; set; }

        public override void EnterModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context)
        {
            var module = new Module(context.IDENTIFIER().GetText(), context);
            CurrentModule = module;
        }
        public override void EnterProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            // Throws if no module has been entered yet, since CurrentModule would be null.
            var procedure = new Routine(context.IDENTIFIER().GetText(), CurrentModule, context);
            CurrentModule.AddRoutine(procedure);
            this.CurrentRoutine = procedure;
        }

        public override void EnterFunctionDeclaration([NotNull] RapidParser.FunctionDeclarationContext context)
        {
            // Functions become the same Routine type as procedures. No exit handler is overridden
            // for functions, so CurrentRoutine still points at the function after it ends, until
            // the next routine replaces it.
            var procedure = new Routine(context.IDENTIFIER().GetText(), CurrentModule, context);
            CurrentModule.AddRoutine(procedure);
            this.CurrentRoutine = procedure;
        }

        public override void EnterConstantDeclaration([NotNull] RapidParser.ConstantDeclarationContext context)
        {

        }

        public override void EnterVariableDeclaration([NotNull] RapidParser.VariableDeclarationContext context)
        {

        }

        public override void EnterPersistentDeclaration([NotNull] RapidParser.PersistentDeclarationContext context)
        {

        }

        public override void EnterProcedureCall([NotNull] RapidParser.ProcedureCallContext context)
        {
            // The instruction name is the text of the procedure part of the call, and
            // CurrentRoutine must be set or AddInstruction throws.
            var instruction = new Instruction(context.procedure().GetText(), CurrentRoutine, context);
            CurrentRoutine.AddInstruction(instruction);
            this.CurrentInstruction = instruction;
        }

        public override void EnterRequiredProcedureArgument([NotNull] RapidParser.RequiredProcedureArgumentContext context)
        {
            // The argument is built even when no call is open, but it is only attached to a
            // current call.
            var arg = new InstructionArgument(context.expression().GetText(), CurrentInstruction, context);
            if (CurrentInstruction != null)
            {
                CurrentInstruction.AddArgument(arg);
            }
        }

        public override void EnterOptionalProcedureArgument([NotNull] RapidParser.OptionalProcedureArgumentContext context)
        {
            // Optional arguments with no expression are skipped, and the ones that are kept carry
            // no context, because InstructionArgument only accepts a required-argument context.
            if (context.expression()!=null)
            {
                var arg = new InstructionArgument(context.expression().GetText(), CurrentInstruction, null);
                if (CurrentInstruction != null)
                {
                    CurrentInstruction.AddArgument(arg);
                }
            }
        } 

        public override void ExitProcedureCall([NotNull] RapidParser.ProcedureCallContext context)
        {
            // Clearing the call here stops later argument nodes outside any call from attaching to
            // it.
            CurrentInstruction = null;
        }

        public override void ExitProcedureDeclaration([NotNull] RapidParser.ProcedureDeclarationContext context)
        {
            // Only procedures reset the current routine on exit.
            CurrentRoutine = null;
        }

    }

    /// <summary>
    /// Holds the argument's source text, the call it belongs to, and its parse context; nothing in
    /// the model reads these fields back.
    /// </summary>
    class InstructionArgument
    {
        private RapidParser.RequiredProcedureArgumentContext context;
        private Instruction currentInstruction;
        private string v;

        public InstructionArgument(string v, Instruction currentInstruction, RapidParser.RequiredProcedureArgumentContext context)
        {
            this.v = v;
            this.currentInstruction = currentInstruction;
            this.context = context;
        }
    }

    /// <summary>
    /// One procedure call: its name, its routine, its context, and its arguments in the order they
    /// were entered.
    /// </summary>
    class Instruction
    {
        private RapidParser.ProcedureCallContext context;
        private Routine currentRoutine;
        private string instructionName;
        List<InstructionArgument> args = new List<InstructionArgument>();
        public Instruction(string instructionName, Routine currentRoutine, RapidParser.ProcedureCallContext context)
        {
            this.instructionName = instructionName;
            this.currentRoutine = currentRoutine;
            this.context = context;
        }

        internal void AddArgument(InstructionArgument procedureArgument)
        {
            args.Add(procedureArgument);
        }
    }
    /// <summary>
    /// A module with its name and its routines in source order.
    /// </summary>
    public class Module
    {
        private RapidParser.ModuleDeclarationContext context;
        private string name;
        List<Routine> _routines = new List<Routine>();

        public Module(string v, RapidParser.ModuleDeclarationContext context)
        {
            this.Name = v;
            this.context = context;
        }

        public string Name { get { return name; } set { name = value; } }

        internal void AddRoutine(Routine procedure)
        {
            _routines.Add(procedure);
        }
    }

    /// <summary>
    /// The context is typed as the general ParserRuleContext so that both procedure and function
    /// declarations fit.
    /// </summary>
    class Routine
    {
        private Antlr4.Runtime.ParserRuleContext context;
        private Module currentModule;
        List<Instruction> _instructions = new List<Instruction>();

        public Routine(string v, Module currentModule, Antlr4.Runtime.ParserRuleContext context)
        {
            this.Name = v;
            this.currentModule = currentModule;
            this.context = context;
        }
        public string Name { get; private set; }

        internal void AddInstruction(Instruction procedure)
        {
            _instructions.Add(procedure);
        }
    }
}
