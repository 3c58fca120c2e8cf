
/*
 * Names the two sequence formats, RW5 and RW6, as a model mode.
 */
namespace CcControl.Model
{
    public enum RwMode
    {
        RW5, RW6
    }
}
