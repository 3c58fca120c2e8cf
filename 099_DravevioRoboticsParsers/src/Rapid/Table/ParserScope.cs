/*
 * A scope whose name is its enclosing scope's name plus "_parserScope". It needs a non-null
 * parent, because the name is computed from the parent on every call.
 */
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class ParserScope : BaseScope
    {
        public ParserScope(IScope scope)
            :base(scope)
        { }
            
        public override string GetScopeName()
        {
            return _enclosingScope.GetScopeName() + "_parserScope";
        }
    }
}
