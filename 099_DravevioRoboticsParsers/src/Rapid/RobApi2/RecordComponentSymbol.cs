/*
 * One typed record field. comnum numbers the fields from 1, as BrushDataScope assigns them.
 */
namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    public class RecordComponentSymbol : RapidSymbol {
       public string TypeName { get; set; }
        public int comnum { get; set; }
    }
}
