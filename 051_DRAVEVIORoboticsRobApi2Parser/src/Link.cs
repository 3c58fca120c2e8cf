/*
 * Plain data holder for a link: relation, target address and class name.
 */
namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    public class Link
    {
        public string Relation { get; set; }
        public string Href { get; set; }
        public string ClassName { get; set; }
    }
}
