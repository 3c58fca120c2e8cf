using System.Linq;
using Dravevio.Robotics.Parsers.Rapid;
using Xunit;

namespace Parsers.Tests
{
    [Collection("AntlrRapidParser")]
    public class DomRecordTests
    {
        [Fact]
        public void VariablesAndFunctionsOfTheModulesOwnRecordGetItsType()
        {
            AntlrRapidParser.SetupEmpty();
            var module = AntlrRapidParser.GetDom(@"MODULE Gun
    RECORD spot
        num x;
        num y;
    ENDRECORD
    PERS spot home := [1, 2];
    FUNC spot Moved(num d)
        VAR spot s;
        s := home;
        s.x := s.x + d;
        RETURN s;
    ENDFUNC
ENDMODULE
");
            Assert.Equal("spot", module.Variables.Single().DataType);
            Assert.Equal("spot", module.Routines.Single().ReturnType);
            Assert.Equal("spot", module.Routines.Single().Variables.Single().DataType);
        }
    }
}
