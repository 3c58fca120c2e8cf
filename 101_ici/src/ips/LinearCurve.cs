/*
 * Keeps a process-wide registry of linear curves, each with an offset and a factor, read from ICI
 * nodes. GetLinearCurves walks the host node and every node reachable through its attached ports.
 * For each node not yet searched whose boot state reports load complete, it fetches the curve
 * specs once and adds one LinearCurve per new node and name pair. The static lists _linearCurves
 * and _iciNodes are shared and guarded by locking _linearCurves. RemoveLinearCurves drops a node's
 * curves so a later search loads them again, and InternalUpdate routes incoming parameter values
 * to the matching curve's Offset or Factor.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Logging;

namespace ici.ips
{
    public class LinearCurve
    {
        private struct LinearCurveData
        {
            public string curve_name;
            public double offset;
            public double factor;
            public string device_name;

            /// <summary>
            /// Passes the array type in result and a zero byte to cmd.execute. A non-null return
            /// counts as failure and gives null; otherwise the filled result is cast, which also
            /// gives null if it is not a LinearCurveData array.
            /// </summary>
            internal static LinearCurveData[] getfrom(IciNode node)
            {
                object result = typeof(LinearCurveData[]);
                if (cmd.execute(node, 261, (object)(byte)0, ref result) != null)
                    return null;
                else
                    return result as LinearCurveData[];
            }
        }

        /// <summary>
        /// Parameter numbers used both by the LinearCurveParam instances and by the switch in
        /// InternalUpdate.
        /// </summary>
        private const int OFFSET = 0;
        private const int FACTOR = 1;

        private readonly IciNode _node;
        public LinearCurveParam Offset;
        public LinearCurveParam Factor;

        public string Name { get; private set; }

        #region static methods
        private static List<LinearCurve> _linearCurves = new List<LinearCurve>();
        private static List<IciNode> _iciNodes = new List<IciNode>();

        /// <summary>
        /// Skips a spec whose node and exact, case-sensitive name are already registered, so
        /// repeated searches don't duplicate curves.
        /// </summary>
        private static void FindOrCreate(IciNode node, LinearCurveData spec)
        {
            foreach (LinearCurve curve in _linearCurves)
            {
                if (curve._node == node && curve.Name == spec.curve_name)
                    return;
            }
            _linearCurves.Add(new LinearCurve(node, spec));
        }
        private static void SearchNode(IciNode node)
        {
            LinearCurveData[] specs = LinearCurveData.getfrom(node);
            if (specs != null)
            {
                foreach (LinearCurveData spec in specs)
                {
                    FindOrCreate(node, spec);
                }
                // The node is marked searched only when the fetch succeeded, so a failed fetch is
                // tried again on the next search.
                _iciNodes.Add(node);
            }
        }
        private static void SearchNode(IciNode node, bool recursive)
        {
            if (!_iciNodes.Contains(node))
            {
                // Nodes whose boot state is missing or not load_complete are skipped for now and
                // tried again later, since they are not added to _iciNodes.
                config_info config = BootWatch.GetState(node);
                if (config!=null && config.load_complete)
                    SearchNode(node);
            }
            if (recursive)
            {
                // Descends into every node attached to each port, whether or not this node itself
                // was loaded.
                foreach (IciPort port in node.AttachedPorts)
                    foreach (IciNode attachedNode in port.AttachedNodes)
                        SearchNode(attachedNode, true);
            }
        }

        /// <summary>
        /// Returns the whole registry, which can include curves from nodes outside host's tree that
        /// earlier calls added.
        /// </summary>
        public static LinearCurve[] GetLinearCurves(IciNode host)
        {
            lock (_linearCurves)
            {
                SearchNode(host, true);
                return _linearCurves.ToArray();
            }
        }

        public static LinearCurve GetLinearCurve(IciNode host, string name)
        {
            foreach (var item in GetLinearCurves(host))
            {
                // The match ignores case, unlike FindOrCreate and InternalUpdate, and the first
                // match wins.
                if (item.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return item;
            }
            return null;
        }

        internal static void RemoveLinearCurves(IciNode node)
        {
            lock (_linearCurves)
            {
                // Does nothing for a node that was never searched. Otherwise it collects the
                // node's curves first and removes them in a second pass, because removing inside
                // the foreach would break the enumerator.
                if (_iciNodes.Contains(node))
                {
                    List<LinearCurve> toRemove = new List<LinearCurve>();
                    foreach (var curve in _linearCurves)
                    {
                        if (curve._node == node)
                            toRemove.Add(curve);
                    }
                    foreach (var curve in toRemove)
                    {
                        _linearCurves.Remove(curve);
                    }
                    _iciNodes.Remove(node);
                }
            }
        }

        internal static void InternalUpdate(IciNode node, 
                                            string curveName, 
                                            int parameterNumber,
                                            double value,
                                            DateTime dateTime)
        {
            lock (_linearCurves)
            {
                foreach (LinearCurve curve in _linearCurves)
                {
                    // Only the first curve with this node and exact name is updated; parameter
                    // numbers other than OFFSET and FACTOR are ignored.
                    if (curve._node == node && curve.Name == curveName)
                    {
                        switch (parameterNumber)
                        {
                            case OFFSET:
                                curve.Offset.InternalUpdate(value, dateTime);
                                break;
                            case FACTOR:
                                curve.Factor.InternalUpdate(value, dateTime);
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// This is only to be used by the static methods 
        /// (that have taken care of locking)
        /// </summary>
        private LinearCurve(IciNode node, LinearCurveData spec)
        {
            _node = node;
            Name = spec.curve_name;
            Offset = new LinearCurveParam(this, OFFSET, spec.offset);
            Factor = new LinearCurveParam(this, FACTOR, spec.factor);
        }

        public override string ToString()
        {
            return Name;
        }

        internal bool SetLinearCurve(int index, object value)
        {
            // The value must be a boxed double, or the unboxing cast throws.
            object[] args = new object[] { 
                (byte)1,    // Cmd = SetValue
                Name,       // Curve name
                index,      // Parameter
                (double)value  // Value
            } ;
            // 0x105 is the same command code as the decimal 261 in getfrom; a null reply means
            // success.
            return cmd.execute(_node, 0x105, (object)args) == null;
        }
    }
}
