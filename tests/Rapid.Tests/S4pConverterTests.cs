using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.S4pConverter;
using Xunit;

namespace Rapid.Tests
{
    public class S4pConverterTests
    {
        private const string Program =
            "%%%\r\n" +
            "  VERSION:1\r\n" +
            "  LANGUAGE:ENGLISH\r\n" +
            "%%%\r\n" +
            "MODULE P10\r\n" +
            "  PERS tooldata tGun := [TRUE,[[0,0,200],[1,0,0,0]],[5,[0,0,100],[1,0,0,0],0,0,0]];\r\n" +
            "  CONST robtarget p1 := [[100,200,300],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "  PERS brushdata tab1{2} := [[1,2.5,3],[4,5,6]];\r\n" +
            "  PROC main()\r\n" +
            "    UseBrushTab tab1;\r\n" +
            "    MoveL p1, v800, z10, tGun;\r\n" +
            "    SetBrush 3 \\X:=150;\r\n" +
            "    PaintL p1, v500, z10, tGun \\WObj:=wobj0 \\Sync;\r\n" +
            "    SetBrushFac 80;\r\n" +
            "  ENDPROC\r\n" +
            "ENDMODULE";

        private static string NewFolder(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), name);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return Directory.CreateDirectory(dir).FullName;
        }

        [Fact]
        public void ConvertFolderWritesIrc5ModuleAndBrushTable()
        {
            string dir = NewFolder("s4p-folder");
            File.WriteAllText(Path.Combine(dir, "P10.prg"), Program);

            List<IConverterMessage> messages = ConverterFactory.GetConverter().ConvertFolder(dir);

            Assert.Equal(
                "MODULE m10\r\n" +
                "  PERS tooldata tGun := [TRUE,[[0,0,200],[1,0,0,0]],[5,[0,0,100],[1,0,0,0],0,0,0]];\r\n" +
                "  CONST robtarget p1 := [[100,200,300],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
                "  PERS brushdata tab1{2} := [[1,2.5,3],[4,5,6]];\r\n" +
                "  PROC m10()\r\n" +
                "    !UseBrushTab tab1;\r\n" +
                "    MoveL p1, v800, z10, tGun;\r\n" +
                "    SetBrush 3 \\X:=150;\r\n" +
                "    PaintL p1, v500, z10, tGun \\WObj:=wobj0;\r\n" +
                "    !SetBrushFac 80;\r\n" +
                "  ENDPROC\r\n" +
                "ENDMODULE",
                File.ReadAllText(Path.Combine(dir, "s4pConverted", "m10.mod")));
            Assert.Equal(new[] { "1,2.5,3", "4,5,6" },
                File.ReadAllLines(Path.Combine(dir, "s4pConverted", "BrushTables", "tab1.bt")));

            Assert.DoesNotContain(messages, m => m.Severity == ConverterSeverity.Error);
            Assert.Equal(new[] { "6 UseBrushTab", "9 PaintL", "10 SetBrushFac" },
                messages.Where(m => m.Severity == ConverterSeverity.Warning).Select(m => m.LineNumber + " " + m.Message.Split(' ', ':')[0]));
            Assert.All(messages, m => Assert.Equal("P10.prg", m.FileName));
        }
    
        [Fact]
        public void ProgramsSharingABrushTableNameKeepBothTables()
        {
            string dir = NewFolder("s4p-shared");
            File.WriteAllText(Path.Combine(dir, "P10.prg"), Program);
            File.WriteAllText(Path.Combine(dir, "P20.prg"), Program.Replace("MODULE P10", "MODULE P20").Replace("[4,5,6]", "[7,8,9]"));

            ConverterFactory.GetConverter().ConvertFolder(dir);

            string tables = Path.Combine(dir, "s4pConverted", "BrushTables");
            Assert.Equal("4,5,6", File.ReadAllLines(Path.Combine(tables, "tab1.bt"))[1]);
            Assert.Equal("7,8,9", File.ReadAllLines(Path.Combine(tables, "tab1_m20.bt"))[1]);
        }

        [Fact]
        public void CancelStopsConvertFolderBeforeTheNextFile()
        {
            string dir = NewFolder("s4p-cancel");
            File.WriteAllText(Path.Combine(dir, "P10.prg"), Program);
            File.WriteAllText(Path.Combine(dir, "P20.prg"), Program.Replace("MODULE P10", "MODULE P20"));
            IS4pConverter converter = ConverterFactory.GetConverter();
            List<string> started = new List<string>();
            converter.ConverterProgress += (sender, e) => { started.Add(e.FileName); converter.Cancel(); };

            converter.ConvertFolder(dir);

            // The file being converted when Cancel came is finished; the next one is not started.
            string converted = Assert.Single(started);
            Assert.Single(Directory.GetFiles(Path.Combine(dir, "s4pConverted"), "*.mod"));
            Assert.True(File.Exists(Path.Combine(dir, "s4pConverted", "m" + converted.Substring(1, 2) + ".mod")));
        }

        [Fact]
        public void FileWithoutModuleGivesAnError()
        {
            string file = Path.Combine(NewFolder("s4p-nomodule"), "P30.prg");
            File.WriteAllText(file, "%%%\r\n  VERSION:1\r\n%%%\r\n");

            List<IConverterMessage> messages = ConverterFactory.GetConverter().Convert(file);

            Assert.Contains(messages, m => m.Severity == ConverterSeverity.Error && m.Message == "No module found");
        }
    }
}
