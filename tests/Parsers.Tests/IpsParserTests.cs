using System.IO;
using System.Linq;
using Dravevio.Robotics.Parsers.ips;
using Xunit;

namespace Parsers.Tests
{
    public class IpsParserTests
    {
        const string Good = @"IPS:CFG_2.0::
# paint process devices of one robot
-tolerance 0.5

LINEARCURVE:
    -name ""curve1"" -factor 2.5 -offset -1

SENSOR:
    -name ""flow1"" -use_input ""Mac5/ai1"" -unit ""ml/min"" \
        -use_curve ""curve1""

REGULATOR:
    -name ""reg1"" -use_input ""flow1"" -use_output ""Mac5/doport(1-4)""";

        static string[] Messages(string text) => AntlrIpsParser.Parse(text).Select(e => e.Line + " " + e.Message).ToArray();

        [Fact]
        public void ParseChecksDevicesAndTheirReferences()
        {
            Assert.Empty(AntlrIpsParser.Parse(Good));

            var errors = Messages("IPS:CFG_2.0::\nSENSOR:\n -name \"s1\" -use_input \"Mac64/ai1\" -use_curve \"nocurve\"\n -use_input \"flow\"\n");
            Assert.Equal(new[]
            {
                "3 Devices on other DeviceNet nodes must be on format 'Mac??' where ?? is a number from 0 to 63, but found Mac64",
                "3 Could not find device: nocurve  of type linearcurve,indextable in this file",
                "4 -name argument is missing",
                "4 Could not find device: flow  used in arg -useInputParam in this file",
            }, errors);

            // The sync signal is checked as given, not the input in its place.
            Assert.Equal(new[] { "3 Devices on other LAN nodes must be on format 'Node??' where ?? is a number from 1 to 63, but found Node0" },
                Messages("IPS:CFG_2.0::\nCONVEYORTRACKER:\n -name \"t1\" -use_input \"Mac5/di1\" -use_syncsig \"Node0/di2\"\n"));
        }

        [Fact]
        public void CurveReferenceToAPulseMixerIsRefused()
        {
            Assert.Equal(new[] { "5 pm is define as pulsemixer can not be used, expected linearcurve,indextable" },
                Messages("IPS:CFG_2.0::\nPULSEMIXER:\n -name \"pm\" -use_compb \"a\" -use_compa_actual \"b\" -use_compb_actual \"c\"\n" +
                    "SENSOR:\n -name \"s1\" -use_input \"Mac5/ai1\" -use_curve \"pm\"\n"));
        }

        [Theory]
        [InlineData("SENSOR:\n", "1 Unexpected input 'SENSOR:'. Expected to find 'IPS:CFG_2.0::' at start of file.")]
        [InlineData("IPS:CFG_2.0::\nSENSOR\n", "2 Unexpected input 'SENSOR'. Expected to find a device section. Is a ':' missing at end or is keyword misspelled")]
        [InlineData("IPS:CFG_2.0::\nSENSOR:\n -name \"a\" -bogus\n", "3 Unexpected input '-'. Expected to find an argument for a device e.g '-name'.")]
        [InlineData("IPS:CFG_2.0::\nLINEARCURVE:\n -name \"c\" -factor x\n", "3 Unexpected input 'x'. Expected to find a number")]
        [InlineData("IPS:CFG_2.0::\nSENSOR:\n -name a\n", "3 Unexpected input 'a'. Expected to find a string '\"<devName>\"'")]
        public void SyntaxErrorsGetHints(string text, string first)
        {
            Assert.Equal(first, Messages(text).First());
        }

        [Fact]
        public void ParseFolderChecksEveryCfgFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "i5ips");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "robot1.cfg"), Good);
            var bad = Path.Combine(dir, "sub", "robot2.cfg");
            File.WriteAllText(bad, "IPS:CFG_2.0::\nMIXER:\n -name \"m1\" -use_compa \"a\"\n");
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not a config");

            var errors = AntlrIpsParser.ParseFolder(dir).ToList();
            var e = Assert.Single(errors);
            Assert.Equal(bad, e.FilePath);
            Assert.Equal("-use_compb argument is missing", e.Message);
        }
    }
}
