/*
 * Uncached browser node named MOTIONSYSTEM beneath a given parent, listing its children on each
 * call.
 */
using System.ComponentModel;

namespace Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class MotionSystemNode : BrowserNode
    {
        public MotionSystemNode(BrowserNode parent)
            : base("MOTIONSYSTEM", parent)
        {
        }
    }
}
