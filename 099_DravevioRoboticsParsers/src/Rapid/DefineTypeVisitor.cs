/*
 * Visits a RAPID parse tree for bool results; its one override passes module declarations on to
 * the base visitor unchanged.
 */
using Dravevio.Robotics.Parsers.Rapid.Table;
using Antlr4.Runtime.Misc;

namespace Dravevio.Robotics.Parsers.Rapid
{
    class DefineTypeVisitor : RapidBaseVisitor<bool>
    {
        public override bool VisitModuleDeclaration([NotNull] RapidParser.ModuleDeclarationContext context)
        {
            return base.VisitModuleDeclaration(context);
        }


    }
}
