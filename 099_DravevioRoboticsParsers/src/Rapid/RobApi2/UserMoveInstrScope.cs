/*
 * Converts instruction descriptions into body-less routine symbols, all defined in this one scope.
 * Each argument becomes a routine parameter that keeps its declared argument number, with its type
 * name resolved through this scope's chain.
 */
using System.Collections.Generic;

using Dravevio.Robotics.Parsers.Rapid.Table;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class UserMoveInstrScope : BaseScope {
        public UserMoveInstrScope(IScope parent, List<InstructionSymbol> instructionTypes) : base(parent) {
            AddMoveInstructionTypes(instructionTypes);
        }

        public override string GetScopeName() {
            return nameof(UserMoveInstrScope);
        }

        private void AddMoveInstructionTypes(List<InstructionSymbol> instructionTypes) {
            foreach (InstructionSymbol instr in instructionTypes) {
                // This mutates the caller's InstructionSymbol objects, so the passed list holds
                // the counts after construction. A null Arguments list throws here.
                instr.ArgumentsNumber = instr.Arguments.Count;
                RoutineSymbol routine = new RoutineSymbol(instr.Name, null /*Predefined symbol have no body*/, this);

                foreach (InstructionArgumentSymbol argumentSymbol in instr.Arguments) {
                    var type = Resolve(argumentSymbol.TypeName) as IRapidType;
                        
                    // Optional arguments become OptionalVariableSymbol with no access mode.
                    // Required ones become In parameters.
                    if (argumentSymbol.Optional) {
                        routine.Define(new OptionalVariableSymbol(argumentSymbol.Name, type, argumentSymbol.ArgumentNumber));
                    } else {
                        routine.Define(new Table.VariableSymbol(argumentSymbol.Name, type, argumentSymbol.ArgumentNumber, DataDeclarationType.Parameter, AccessMode.In));
                    }
                }
                // The routine is defined only after all of its parameters have been added to it.
                Define(routine);
            }
        }
    }
}
