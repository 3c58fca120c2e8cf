using System.Linq;
using Xunit;

namespace Parsers.Tests
{
    public class CcParserTests
    {
        const string CcModule = @"MODULE CcMod
    PROC Cc_1()
        VAR num n := 0;
        SetTmSignal ""dev:3"", 1.5, 100;
        SetTmSignal ""dev:4"", 2, 200 \Reset;
        WaitTime 1;
        IF n > 0 THEN
            SetTmSignal sigVar, 5, 300 \Wait;
        ENDIF
    ENDPROC
ENDMODULE
";

        static string Show(ISetTmStatment s) =>
            $"{s.SignalName} {s.Value} {s.DtTime} {(s.ResetFlag ? "R" : "")}{(s.WaitFlag ? "W" : "")} [{string.Join("|", s.GetCodeLines())}]";

        [Fact]
        public void ParseModuleSplitsRoutineIntoSetTmStatements()
        {
            var module = new Irc5Cc.Parser().ParseModule(CcModule);
            Assert.False(module.HasErrors());
            Assert.Equal("CcMod", module.ModuleName);
            Assert.StartsWith("MODULE {1}", module.ModuleText);
            Assert.Contains("{0}", module.ModuleText);
            var routine = Assert.Single(module.Routines);
            Assert.Equal("Cc_1", routine.Name);
            Assert.Equal(new[] { "VAR num n := 0;" }, routine.GetCodeAtStart());
            Assert.Equal(new[] { "dev:3 1.5 100  []", "dev:4 2 200 R [WaitTime 1;]", "sigVar 5 300 W []" },
                routine.Statments.Select(Show));
        }

        [Fact]
        public void ParseRoutineAndParseForErrors()
        {
            var parser = new Irc5Cc.Parser();
            var module = parser.ParseRoutine("PROC a()\n SetTmSignal \"v1\", 3, 50;\nENDPROC\nPROC b()\nENDPROC\n");
            Assert.Null(module.ModuleName);
            Assert.Equal(new[] { "a", "b" }, module.Routines.Select(r => r.Name));
            Assert.False(Assert.Single(module.Routines.First().Statments).SignalNameIsVariable);

            Assert.Empty(parser.ParseForErrors("PROC a()\n SetTmSignal \"v1\", 3, 50;\nENDPROC\n"));
            var error = Assert.Single(parser.ParseForErrors("PROC a()\n SetTmSignal \"v1\", 3 50;\nENDPROC\n"));
            Assert.Equal(1, error.Location.Line);
            Assert.StartsWith("Syntax error", error.Message);
        }

        [Fact]
        public void ErrorHandlerTakesACommaSeparatedNumberList()
        {
            Assert.Empty(new Irc5Cc.Parser().ParseForErrors("PROC a()\n SetTmSignal \"v1\", 3, 50;\nERROR (1, 2)\n RETURN;\nENDPROC\n"));
        }

        [Fact]
        public void BadSetTmCallsAndModulesThrow()
        {
            var parser = new Irc5Cc.Parser();
            Assert.Throws<ParserException>(() => parser.ParseRoutine("PROC a()\n SetTmSignal \"v1\", 3;\nENDPROC\n"));
            Assert.Throws<ParserException>(() => parser.ParseRoutine("PROC a()\n SetTmSignal \"v1\", 3, 50 \\Fast;\nENDPROC\n"));
            Assert.Throws<ParserException>(() => parser.ParseModule("MODULE m\nENDMODULE\n"));
        }

        [Fact]
        public void Rw6ParseRoutineReadsOneStatementALine()
        {
            var routine = new Rw6CC.Parser().ParseRoutine("dev:3, 1.5, 100\n# purge valve\nvalve, 0, 20\n");
            Assert.False(routine.HasErrors());
            var statements = routine.GetStatments().ToList();
            Assert.Equal(new[] { "dev:3 1.5 100  []", "valve 0 20  []" }, statements.Select(Show));
            Assert.Equal(new[] { " purge valve" }, statements[1].GetComments());
            Assert.Equal(2, statements[1].Location.Line);

            var bad = new Rw6CC.Parser().ParseRoutine("dev:3, 1.5\n");
            Assert.True(bad.HasErrors());
            Assert.Contains("Syntax error", bad.GetErrorText());
        }
    }
}
