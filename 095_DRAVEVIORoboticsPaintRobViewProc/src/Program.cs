/*
 * Represents a paint program by its numeric index and reads its alias from the supplied mapping on
 * every access. Instances sort and compare by index alone.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    public class Program : IProgram
    {
        private int _index;
        private IMapping _aliasMapping;
        /// <summary>
        /// Shared by all instances and only readable from outside.
        /// </summary>
        private static string m_ProgramPrefix = "M";

        public static string ProgramPrefix
        {
            get { return Program.m_ProgramPrefix; }
        }

        internal Program(int index, IMapping aliasMapping)
        {
            _aliasMapping = aliasMapping;
            _index = index;
        }

        public int Index
        {
            get { return _index; }
        }

        public string Alias
        {
            // Looked up by index on every read, so the result can be null or empty.
            get { return _aliasMapping[_index]; }
        }

        public override string ToString()
        {
            // For example, index 3 with alias "Base" gives "3 - Base", index 3 with no alias gives
            // "Program3", and index 0 with no alias gives an empty string.
            if (Alias != null && Alias.Length > 0)
            {
                return string.Format("{0} - {1}",Index,Alias);
            }
            else if (_index != 0)
            {
                return "Program" + _index;
            }
            else
                return "";
        }

        public int CompareTo(object obj)
        {
            // Only Index is compared. A null or non-IProgram argument fails the cast and throws
            // ArgumentException.
            IProgram p = obj as IProgram;
            if (p != null)
            {
                if (Index > p.Index)
                    return 1;
                else if (Index < p.Index)
                    return -1;
                else
                    return 0;
            }

            throw new ArgumentException("object is not a Program");
        }
    }
}
