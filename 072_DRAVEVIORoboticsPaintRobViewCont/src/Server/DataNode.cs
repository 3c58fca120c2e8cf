/*
 * An immutable tree node that holds one value and an optional list of children. When the value is
 * itself a list of nodes, it prints as the bracketed, comma-joined text of its elements.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
	internal class DataNode : IDataNode
	{
        /// <summary>
        /// The children list ends up null here, because the two-argument constructor overwrites the
        /// field initializer with the null it is passed.
        /// </summary>
        internal DataNode( object data ) : this( data, null )
        {
        }

        internal DataNode( object data, List<IDataNode> children )
        {
            m_Value = data;
            m_Children = children;
        }

        #region IDataNode Members
        public IList<IDataNode> Children
        {
            get 
            {
                return m_Children;
            }
        }


        public object Value
        {
            get 
            {
                return m_Value;
            }
        }

        public override string ToString()
        {
            // List values are printed element by element, each through its own ToString, so nested
            // lists recurse; two nodes holding 1 and 2 give "[1,2]".
            if ( m_Value is IList<IDataNode> )
            {
                IList<IDataNode> arrayData = m_Value as IList<IDataNode>;
                string result = "[";
                foreach ( IDataNode element in arrayData )
                {
                    if ( result.Length > 1 )
                    {
                        result += ",";
                    }
                    result += element;
                }
                result += "]";
                return result;
            }
            else
            {
                return m_Value.ToString();
            }
        }
  
  	    #endregion

        private object                      m_Value;
        private List<IDataNode>             m_Children = new List<IDataNode>();
	}
}
