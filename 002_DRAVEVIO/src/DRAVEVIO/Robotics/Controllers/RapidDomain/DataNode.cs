/*
 * One node of a parsed RAPID value: a leaf has Value set and Children null, an aggregate has a
 * Children list and Value null. Accept hands the node to a visitor.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System.Collections.Generic;


    public struct DataNode
    {
        public List<DataNode> Children;
        public string Value;

        public DataNode(string text) : this(text, null)
        {
        }

        public DataNode(List<DataNode> list) : this(null, list)
        {
        }

        private DataNode(string value, List<DataNode> list)
        {
            this.Value = value;
            this.Children = list;
        }

        public void Accept(IDataNodeVisitor visitor)
        {
            visitor.OnNode(this);
        }
    }
}
