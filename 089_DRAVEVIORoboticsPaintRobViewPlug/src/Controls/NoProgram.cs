/*
 * Placeholder program with index 0 and the label "No Program", which the job editor puts at the
 * top of its program list so a job can be saved without a real program.
 */
using System;
using System.Linq;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Controls
{
    class NoProgram : IProgram, IComparable
    {
        readonly string NO_PROGRAM_STRING = "No Program";

        #region IProgram members
        public int Index
        {
            get { return 0; }
        }

        public string Alias
        {
            get { return NO_PROGRAM_STRING; }
        }
        #endregion IProgram members

        public override string ToString()
        {
            return NO_PROGRAM_STRING;
        }

        #region IComparable members

        /// <summary>
        /// Orders by Index alone, so any program whose Index is also 0 compares equal to this one;
        /// an argument that is not an IProgram, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            IProgram p = obj as IProgram;
            if (p == null)
            {
                throw new ArgumentException("object is not a Program");
            }

            if (this.Index > p.Index) 
            {
                return 1;
            }
            else if (this.Index < p.Index) 
            {
                return -1;
            }
            return 0;
        }

        #endregion IComparable members
    }
}
