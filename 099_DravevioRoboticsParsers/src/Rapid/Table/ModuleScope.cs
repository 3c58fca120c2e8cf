/*
 * A scope whose name is fixed when it is built, so it can be registered and looked up by that name
 * as a child of its parent.
 */
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class ModuleScope : BaseScope
    {
        string _name;
        public ModuleScope(IScope parent, string name)
            : base(parent)
        {
            _name = name;
        }

        public override string GetScopeName()
        {
            return _name;
        }
    }
}
