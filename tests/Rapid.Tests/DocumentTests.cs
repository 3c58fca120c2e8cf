using System.IO;
using System.Linq;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Rapid;
using Xunit;

namespace Rapid.Tests
{
    public class DocumentTests
    {
        internal const string Module =
            "MODULE m10\r\n" +
            "   PERS tooldata tGun := [TRUE,[[0,0,200],[1,0,0,0]],[5,[0,0,100],[1,0,0,0],0,0,0]];\r\n" +
            "   CONST robtarget p1 := [[100,200,300],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];\r\n" +
            "   PROC m10()\r\n" +
            "      MoveL p1, v800, z10, tGun;\r\n" +
            "      SetBrush 3 \\X:=150;\r\n" +
            "      PaintL p1, v500, fine, tGun \\WObj:=wobj0;\r\n" +
            "   ENDPROC\r\n" +
            "ENDMODULE";

        [Fact]
        public void LoadParsesModuleAndSaveWritesItBack()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rapid-doc")).FullName;
            string file = Path.Combine(dir, "m10.mod");
            File.WriteAllText(file, Module);

            Document doc = new Document();
            Assert.True(doc.Load(file));

            Module module = Assert.Single(doc.Modules);
            Assert.Equal("m10", module.Name);
            Assert.Equal(new[] { "tGun", "p1" }, new[] { module.Variables[0].Name, module.Variables[1].Name });
            Routine routine = module.GetRoutine("m10");
            Assert.Equal(new[] { "MoveL", "SetBrush", "PaintL" }, routine.Instructions.ConvertAll(i => i.Name));
            Instruction paint = routine.Instructions[2];
            Assert.Equal("p1", paint.GetArgumentName("ToPoint").Value.Value);
            Assert.Equal("wobj0", paint.GetArgumentName("WObj").Value.Value);
            Assert.Equal("[100,200,300]", module.Variables[1].Value["trans"].Value);

            paint.GetArgumentName("Speed").Value.Value = "v1000";
            Assert.True(doc.Modified);
            string saved = Path.Combine(dir, "m10-saved.mod");
            Assert.True(doc.Save(saved));
            Assert.False(doc.Modified);
            Assert.Equal(Module.Replace("v500", "v1000"), File.ReadAllText(saved));
        }
    
        [Fact]
        public void AnAlternativeOfAnArgumentInTheDefinitionsIsParsedInItsPlace()
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(Path.Combine(Path.GetDirectoryName(typeof(Document).Assembly.Location), "Resources", "Rapid.xml"));
            xml.SelectSingleNode("/Rapid/Instructions/Instruction[@name='PaintL']/Argument[@name='WObj']").InnerXml =
                "<Alternative name=\"TaskName\" type=\"string\" number=\"5\" optional=\"true\" />";
            string file = Path.GetTempFileName();
            xml.Save(file);

            Document doc = new Document();
            Assert.True(doc.Rapid.FromFile(file));
            File.Delete(file);
            doc.Text = Module.Replace("\\WObj:=wobj0", "\\TaskName:=\"T_ROB1\"");

            Routine routine = Assert.Single(doc.Modules).GetRoutine("m10");
            Assert.Equal(new[] { "MoveL", "SetBrush", "PaintL" }, routine.Instructions.ConvertAll(i => i.Name));
            Assert.Equal("\"T_ROB1\"", routine.Instructions[2].GetArgumentName("TaskName").Value.Value);
        }

        [Fact]
        public void StatementsThatDoNotParseAreSkippedAndParsingGoesOn()
        {
            Document doc = new Document();
            doc.Text = Module
                .Replace("      SetBrush 3 \\X:=150;\r\n", "      Unknown 3, 4;\r\n      PaintL p1, v500;\r\n");

            Routine routine = Assert.Single(doc.Modules).GetRoutine("m10");
            Assert.Equal(new[] { "MoveL", "PaintL" }, routine.Instructions.ConvertAll(i => i.Name));
            Assert.Equal(7, routine.Instructions[1].Range.Start.Line);
        }

        [Fact]
        public void AfterTheFirstChildOfAValueIsReplacedTheNextChildsRangeCoversItsOwnText()
        {
            Document doc = new Document();
            doc.Text = Module.Replace("[100,200,300]", "[800,0,0]");
            RapidValue target = Assert.Single(doc.Modules).Variables[1].Value;
            doc.Replace(target["trans"].Range, "[700,0,0]");
            doc.Replace(target["rot"].Range, "[0.92388,0,0,0.382683]");
            Assert.Equal("[0.92388,0,0,0.382683]", doc.GetText(target["rot"].Range));
            Assert.Contains("p1 := [[700,0,0],[0.92388,0,0,0.382683],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]];", doc.Text);
        }

        [Fact]
        public void AFunctionWithParametersKeepsThemAndItsFirstStatement()
        {
            Document doc = new Document();
            doc.Text = Module.Replace("   ENDPROC\r\n", "   ENDPROC\r\n" +
                "   FUNC num f1(num a, num b)\r\n" +
                "      MoveL p1, v800, z10, tGun;\r\n" +
                "      PaintL p1, v500, fine, tGun;\r\n" +
                "   ENDFUNC\r\n");

            Routine function = Assert.Single(doc.Modules).GetRoutine("f1");
            Assert.Equal(2, function.Parameters.Count);
            Assert.Equal(new[] { "MoveL", "PaintL" }, function.Instructions.ConvertAll(i => i.Name));
        }

        [Fact]
        public void ADeclarationWithoutAValueIsParsed()
        {
            Document doc = new Document();
            doc.Text = Module.Replace("   PROC m10()", "   VAR num count;\r\n   PROC m10()");

            Module module = Assert.Single(doc.Modules);
            Assert.Equal(new[] { "tGun", "p1", "count" }, module.Variables.Select(v => v.Name));
        }
    }
}
