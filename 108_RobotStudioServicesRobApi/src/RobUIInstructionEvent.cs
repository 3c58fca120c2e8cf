/*
 * Read-only record of one UI instruction event: instruction, its type, event type, stack URL,
 * execution level and message, set only within this assembly.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobUIInstructionEvent
  {
    public string Instruction { get; internal set; }

    public RobUIInstructionType InstructionType { get; internal set; }

    public RobUIInstructionEventType EventType { get; internal set; }

    public string StackUrl { get; internal set; }

    public RobExecutionLevel ExecutionLevel { get; internal set; }

    public string Message { get; internal set; }
  }
}
