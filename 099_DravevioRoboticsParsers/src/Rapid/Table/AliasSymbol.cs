/*
 * A named type that can stand for another type. GetBaseName follows a chain of aliases down to the
 * first type that is not an alias.
 */
using Antlr4.Runtime;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class AliasSymbol : Symbol, IRapidType
    {
        private IRapidType _baseType;
        public AliasSymbol(string name, int typeIndex, IRapidType baseType = null)
            :base(name)
        {
            TypeIndex = typeIndex;
            _baseType = baseType;
        }

        public int TypeIndex { get; private set; }

        public IRapidType BaseType
        {
            get
            {
                return _baseType;
            }
        }

        /// <summary>
        /// For an alias A over alias B over a built-in num this returns "num", and an alias with no
        /// base type returns its own name.
        /// </summary>
        public string GetBaseName()
        {
            if (BaseType != null)
            {
                if (BaseType is AliasSymbol)
                {
                    return ((AliasSymbol)BaseType).GetBaseName();
                }
                else
                {
                    return BaseType.Name;
                }
            }
            return Name;
        }
    }
}
