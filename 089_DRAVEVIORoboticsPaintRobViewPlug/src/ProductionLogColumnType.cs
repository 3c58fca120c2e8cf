/*
 * Kinds of column a production log line can hold, numbered 0 to 16; unrecognised format codes map
 * to Literal, and the entry and parser switches branch on these values.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    internal enum ProductionLogColumnType
    {
        BrushTable = 0,
        CycleTime = 1,
        Date = 2,
        InModuleDuration = 3,
        Literal = 4,
        LoadDuration = 5,
        MaterialConsumption = 6,
        MaterialIndex = 7,
        McDuration = 8,
        ModuleName = 9,
        PostMainDuration = 10,
        PreMainDuration = 11,
        ProgramIndex = 12,
        ProgramOption1 = 13,
        ProgramOption2 = 14,
        ProgramOption3 = 15,
        UserMessage = 16
    }
}
