using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dravevio.Robotics.Parsers;
using Dravevio.Robotics.Parsers.Rapid;
using Xunit;

namespace Parsers.Tests
{
    // AntlrRapidParser keeps its symbol table and error factory in static fields: one collection,
    // so these tests never run side by side.
    [Collection("AntlrRapidParser")]
    public class RapidParserTests
    {
        const string Good = @"MODULE PaintMain
    ! a comment
    RECORD point2
        num x;
        num y;
    ENDRECORD
    CONST num count := 3;
    VAR point2 home := [1, 2];
    PERS num speeds{3} := [100, 200, 300];
    LOCAL VAR string title := ""job"";
    PROC Main()
        VAR num i := 0;
        FOR k FROM 1 TO count DO
            i := i + speeds{k} * 2;
        ENDFOR
        IF i > 10 AND NOT FALSE THEN
            Report i, \Verbose;
        ENDIF
        home.x := Twice(i);
    ENDPROC
    PROC Report(num value, \switch Verbose)
        TEST value
        CASE 1, 2:
            RETURN;
        DEFAULT:
            value := -value;
        ENDTEST
    ENDPROC
    FUNC num Twice(num a)
        RETURN a * 2;
    ENDFUNC
ENDMODULE
";

        [Fact]
        public void CheckSyntaxAcceptsModuleAndReportsMissingSemicolon()
        {
            Assert.Empty(AntlrRapidParser.CheckSyntax(Good));

            // The errors come back to the caller only: ANTLR's console listener is taken off.
            var stderr = new StringWriter();
            var old = System.Console.Error;
            System.Console.SetError(stderr);
            List<ErrorMessage> errors;
            try
            {
                errors = AntlrRapidParser.CheckSyntax("MODULE m\n  VAR num a := 1 2 3;\nENDMODULE\n").ToList();
            }
            finally
            {
                System.Console.SetError(old);
            }
            Assert.Equal("", stderr.ToString());
            var e = Assert.Single(errors);
            Assert.Equal("R901", e.ErrorId);
            Assert.Equal(2, e.Line);
            Assert.Equal(4, e.Column);
        }

        [Fact]
        public void ParseReportsSemanticErrorsWithIds()
        {
            AntlrRapidParser.SetupEmpty();
            Assert.Empty(AntlrRapidParser.Parse(Good));

            var text = @"MODULE m
    CONST num c := 1;
    PROC p()
        c := 2;
        missing := 1;
        q 1;
        IF 1 THEN
        ENDIF
    ENDPROC
ENDMODULE
";
            var ids = AntlrRapidParser.Parse(text).Select(x => x.ErrorId + "@" + x.Line).ToList();
            Assert.Contains("R206@4", ids);
            Assert.Contains("R213@5", ids);
            Assert.Contains("R202@6", ids);
            Assert.Contains("R216@7", ids);
        }

        [Fact]
        public void ParseReportsUnaryMinusOnAStringWithoutFailing()
        {
            AntlrRapidParser.SetupEmpty();
            var ids = AntlrRapidParser.Parse("MODULE m\n VAR string s := \"a\";\n PROC p()\n s := -s;\n ENDPROC\nENDMODULE\n")
                .Select(x => x.ErrorId + "@" + x.Line).ToList();
            Assert.Contains("R215@4", ids);
            Assert.DoesNotContain("R903@1", ids);
        }

        [Fact]
        public void ParseAcceptsANamedOptionalArgumentAfterAnAlternativeGroupAlreadyCovered()
        {
            AntlrRapidParser.SetupEmpty();
            Assert.Empty(AntlrRapidParser.Parse("MODULE m\n PROC r(num a \\num b | num c, \\num e, num d)\n ENDPROC\n" +
                " PROC p()\n r 1 \\b:=2 \\e:=3, 4;\n ENDPROC\nENDMODULE\n"));
        }

        [Fact]
        public void GetDomGivesVariablesRoutinesAndValues()
        {
            AntlrRapidParser.SetupEmpty();
            var module = AntlrRapidParser.GetDom(Good);
            Assert.Equal("PaintMain", module.Name);
            Assert.Equal(new[] { "Main", "Report", "Twice" }, module.Routines.Select(r => r.Name));
            Assert.Equal("num", module.Routines.Last().ReturnType);
            Assert.Equal(new[] { "count", "home", "speeds", "title" }, module.Variables.Select(v => v.Name));
            var speeds = module.Variables.Single(v => v.Name == "speeds");
            Assert.Equal(new[] { "100", "200", "300" }, speeds.Value.Children.Select(c => c.ToString()));
        }

        [Fact]
        public void GetDomHandsBackSyntaxErrors()
        {
            var errors = new List<ErrorMessage>();
            Assert.Null(AntlrRapidParser.GetDom("MODULE m\n PROC p(\nENDMODULE\n", "bad.mod", null, errors));
            Assert.NotEmpty(errors);
            Assert.All(errors, e => Assert.Equal("bad.mod", e.FilePath));
        }

        [Fact]
        public void ParseExpressionChecksOneExpression()
        {
            Assert.Empty(AntlrRapidParser.ParseExpression("[100, 2 * (3 + a.b), Offs(p, 0, 0, 10)]"));
            Assert.Equal("R902", Assert.Single(AntlrRapidParser.ParseExpression("3 + * 4")).ErrorId);
        }
    
        const string Moves = @"MODULE m
    CONST robtarget p1 := [[1, 2, 3], [1, 0, 0, 0], [0, 0, 0, 0], [9E9, 9E9, 9E9, 9E9, 9E9, 9E9]];
    PROC p()
        MoveL p1, v100, z10, tool0 \WObj:=wobj0;
        MoveJ Offs(p1, 0, 0, 10), v500, fine, tool0;
        MoveL p1, ""fast"", z10, tool0;
    ENDPROC
ENDMODULE
";

        [Fact]
        public async Task LoadDefaultChecksCallsAgainstControllerSymbols()
        {
            await AntlrRapidParser.LoadDefault();
            var errors = AntlrRapidParser.Parse(Moves).ToList();
            var e = Assert.Single(errors);
            Assert.Equal("R204", e.ErrorId);
            Assert.Equal(6, e.Line);

            // The S4 set, through a settings object of its own, knows brushdata.
            var settings = new AntlrRapidParserSettings();
            await settings.LoadDefaultS4p();
            Assert.Empty(AntlrRapidParser.Parse("MODULE s\n CONST brushdata b1 := [1, 2, 3, 4];\n PROC q()\n SetBrush 1;\n ENDPROC\nENDMODULE\n", "N/a", settings));
        }

        [Fact]
        public async Task LoadSymbolsByFileFailsOnAMissingFile()
        {
            var load = AntlrRapidParser.LoadSymbolsByFile(Path.Combine(Path.GetTempPath(), "no-such-robapi2Data.xml"));
            Assert.Same(load, await Task.WhenAny(load, Task.Delay(10000)));
            await Assert.ThrowsAsync<FileNotFoundException>(() => load);
        }

        [Fact]
        public void LoadInstructionsAndSymbolsFeedTheParse()
        {
            var dir = Path.Combine(Path.GetTempPath(), "i5rapid");
            Directory.CreateDirectory(dir);
            var asm = typeof(AntlrRapidParser).Assembly;
            foreach (var name in new[] { "Rapid IRC5.xml", "sym.xml" })
            {
                using (var res = asm.GetManifestResourceStream("Dravevio.Robotics.Parsers.Resources." + name))
                using (var file = File.Create(Path.Combine(dir, name)))
                {
                    res.CopyTo(file);
                }
            }
            AntlrRapidParser.LoadInstructions(Path.Combine(dir, "Rapid IRC5.xml"));
            AntlrRapidParser.LoadSymbols(Path.Combine(dir, "sym.xml"));
            var errors = AntlrRapidParser.Parse(Moves).ToList();
            Assert.Equal("R204", Assert.Single(errors).ErrorId);
            AntlrRapidParser.SetupEmpty();
        }
    }
}
