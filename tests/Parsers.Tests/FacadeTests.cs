using System.Linq;
using CcControl;
using CcControl.Model;
using Xunit;

namespace Parsers.Tests
{
    // The view models use WPF types, which Mono lacks: these tests stay on the Facade's model side.
    public class FacadeTests
    {
        const string CcModule = "MODULE CcMod\r\n\tPROC Cc_1()\r\n\t\tSetTmSignal \"dev:3\", 1.5, 100;\r\n\t\tSetTmSignal \"dev:4\", 2, 200 \\Reset;\r\n\t\tWaitTime 1;\r\n\tENDPROC\r\nENDMODULE\r\n";

        [Fact]
        public void ParsesAndWritesColourChangeSequences()
        {
            var facade = new Facade();
            var module = facade.ParseModuleText(CcModule);
            Assert.Equal("CcMod", module.Name);
            var routine = Assert.Single(module.Routines);
            Assert.Equal("MODULE CcMod\n\tproc Cc_1()\n\tSetTmSignal \"dev:3\", 1.5, 100.0;\n\tSetTmSignal \"dev:4\", 2, 200.0\\Reset;\n\tWaitTime 1;\nendproc\nENDMODULE\n",
                facade.ModelToText(module).Replace("\r\n", "\n"));
            Assert.Equal("dev:3, 1.5, 100.0\ndev:4, 2, 200.0\n", facade.ModelToText(routine, ccSequenceType.RW6).Replace("\r\n", "\n"));

            var rw6 = facade.ParseRoutineText("dev:3, 1.5, 100\nvalve, 0, 20\n", ccSequenceType.RW6);
            Assert.Equal("dev:3, 1.5, 100.0\nvalve, 0, 20.0\n", facade.ModelToText(rw6, ccSequenceType.RW6).Replace("\r\n", "\n"));
        }

        [Fact]
        public void BadTextGivesCcControlParserExceptionOrMessages()
        {
            var facade = new Facade();
            var syntax = Assert.Throws<CcControl.ParserException>(() => facade.ParseModuleText("MODULE m\nPROC a()\n x := ;\nENDPROC\nENDMODULE\n"));
            Assert.Contains("(3:", syntax.Message);
            var wrapped = Assert.Throws<CcControl.ParserException>(() => facade.ParseModuleText("MODULE m\nPROC a()\n SetTmSignal \"x\", 1;\nENDPROC\nENDMODULE\n"));
            Assert.IsType<Parsers.ParserException>(wrapped.InnerException);
            Assert.Throws<CcControl.ParserException>(() => facade.ParseRoutineText("dev:3, 1.5\n", ccSequenceType.RW6));

            Assert.Equal("Proc, endproc is missing", Assert.Single(facade.ParseForErrors(" ")).Message);
            Assert.StartsWith("SetTmSignal is missing arguments", Assert.Single(facade.ParseForErrors("PROC a()\n SetTmSignal \"x\", 1;\nENDPROC\n")).Message);
            Assert.Empty(facade.ParseForErrors("PROC a()\n SetTmSignal \"x\", 1, 5;\nENDPROC\n"));
        }

        [Fact]
        public void AtEqualTimesAResetEntrySortsFirstAndAWaitEntryLastFromEitherSide()
        {
            var reset = new SetTmSignal(null, 1, 100, null, null, 2) { Reset = true };
            var wait = new SetTmSignal(null, 1, 100, null, null, 0) { Wait = true };
            var plain = new SetTmSignal(null, 1, 100, null, null, 1);
            Assert.Equal(1, plain.CompareTo(reset));
            Assert.Equal(-1, plain.CompareTo(wait));
        }
    }
}
