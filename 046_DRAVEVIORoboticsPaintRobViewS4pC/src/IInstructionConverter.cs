using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    /// <summary>
    /// Interface for converting one instruction from the S4p syntax to the IRC5 syntax
    /// </summary>
    public interface IInstructionConverter
    {
        /// <summary>
        /// The name of the instruction to be converted
        /// </summary>
        string InstructionName { get;}

        /// <summary>
        /// Process the instruction converting it to the new IRC5 syntax
        /// </summary>
        IConverterMessage Convert(Document document, Instruction instruction);
    }
}
