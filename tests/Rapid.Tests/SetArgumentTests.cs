using DRAVEVIO.Robotics.Paint.Rapid;
using Xunit;

namespace Rapid.Tests
{
    public class SetArgumentTests
    {
        [Fact]
        public void SetArgumentChangesRequiredAndOptionalArgumentsByTypeName()
        {
            Document doc = new Document { Text = DocumentTests.Module };
            Instruction paint = doc.Modules[0].GetRoutine("m10").Instructions[2];

            Assert.True(paint.SetArgument("Speed", "v1000"));
            Assert.True(paint.SetArgument("wobj", "wobj1"));
            Assert.False(paint.SetArgument("Zone2", "z1"));
            Assert.Equal("      PaintL p1, v1000, fine, tGun \\WObj:=wobj1;", doc.GetLine(6));
        }
    }
}
