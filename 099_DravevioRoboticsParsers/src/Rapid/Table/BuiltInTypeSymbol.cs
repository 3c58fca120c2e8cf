/*
 * A predefined type symbol that carries the type index given when it is constructed and prints as
 * its plain name.
 */
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    public class BuiltInTypeSymbol : Symbol, IRapidType
    {
        int _typeIndex;
        public BuiltInTypeSymbol(string name, int typeIndex)
            :base(name)
        {
            _typeIndex = typeIndex;
        }

        public int TypeIndex
        {
            get
            {
                return _typeIndex;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
