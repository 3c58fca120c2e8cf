/*
 * Holds the state of one parse: two maps that attach an IRapidType to parse-tree nodes, and a
 * stack of RoutineCallChecker objects, so each open routine call has its own checker on top.
 */
using System.Collections.Generic;
using Antlr4.Runtime.Tree;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    class ParserData
    {
        public ParseTreeProperty<IRapidType> ActualSymbols { get; set; } = new ParseTreeProperty<IRapidType>();
        public ParseTreeProperty<IRapidType> ExpectedSymbol { get; set; } = new ParseTreeProperty<IRapidType>();
        internal Stack<RoutineCallChecker> RoutineCallCheckerStack { get; set; } = new Stack<RoutineCallChecker>();
    }
}
