namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Sets, adds (\Name:=value) or removes (empty value) an optional argument of a move
    /// instruction, the way SetDispenseInstrOptionalArgCommand does for dispense instructions.
    /// </summary>
    public class SetMoveInstrOptionalArgCommand : SetDispenseInstrOptionalArgCommand
    {
        public SetMoveInstrOptionalArgCommand(MoveInstruction moveInstruction, RapidProgram rapidProgram, string argType, string newValue)
            : base(moveInstruction.Instruction, rapidProgram, argType, newValue, () => System.Linq.Enumerable.Contains(rapidProgram.GetMoveInstructions(), moveInstruction))
        {
        }
    }
}
