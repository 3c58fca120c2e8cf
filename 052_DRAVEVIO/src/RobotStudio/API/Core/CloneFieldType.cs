/*
 * Declares four internal field kinds, implicitly numbered zero through three.
 */
namespace RobotStudio.API.Core
{
    internal enum CloneFieldType
    {
        Array,
        CmList,
        CmMap,
        ClearField
    }
}
