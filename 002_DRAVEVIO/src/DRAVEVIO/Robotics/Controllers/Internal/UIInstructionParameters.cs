/*
 * Name and value pair for one UI instruction parameter, converted to and from Adapters.UIParams.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal struct UIInstructionParameters
    {
        internal string name;
        internal string value;

        internal UIInstructionParameters(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
