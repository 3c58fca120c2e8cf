/*
 * Turns a DataNode tree back into bracketed text by visiting it. ToString starts the walk at the
 * root, and OnNode appends leaf values as they are or wraps children in brackets, e.g. [1,[2,3]].
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System.Text;

    public class DataFormatter : IDataNodeVisitor
    {
        private DataNode _node;
        private StringBuilder _sb = new StringBuilder();

        public DataFormatter(DataNode node)
        {
            _node = node;
        }

        public override string ToString()
        {
            _node.Accept(this);
            return _sb.ToString();
        }


        void IDataNodeVisitor.OnNode(DataNode node)
        {
            if (node.Children != null)
            {
                _sb.Append('[');
                var i = 0;
                // Commas go after every child except the last, which is written after the loop, so
                // a non-null Children list must hold at least one node.
                for (; i < node.Children.Count - 1; i++)
                {
                    node.Children[i].Accept(this);
                    _sb.Append(',');
                }
                node.Children[i].Accept(this);
                _sb.Append(']');
            }
            else
            {
                _sb.Append(node.Value);
            }
        }
    }
}
