/*
 * A scope named when it is built and registered under that name as a child; any name not found in
 * it is resolved through its parent.
 */
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class RoutineScope : BaseScope
    {
        string _name;
        public RoutineScope(IScope parentScope, string name)
            :base(parentScope)
        {
            _name = name;
        }
        public override string GetScopeName()
        {
            return _name;
        }
    }
}
