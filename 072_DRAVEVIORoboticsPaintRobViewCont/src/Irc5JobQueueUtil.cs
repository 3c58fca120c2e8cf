/*
 * Models job-queue entries and the program and material values they refer to. JobData stores
 * indices, options, quantity, id and queue position. It turns the program and material indices
 * into Program and Material objects through the alias mapping of the paint interface it was built
 * with, where -1 means none. Material and Program order and compare by index alone. Their ToString
 * shows "index - alias" when an alias is present and otherwise falls back to a prefixed index.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    class JobData : IJobData
    {

        int _program;

        int _material;

        int[] _options;

        int _quantity = 1;
        private int _id;

        /// <summary>
        /// The position stays -1 until the Position setter assigns a queue slot.
        /// </summary>
        int _position = -1;
        bool _protected = false;

        private IPaint m_Paint;

        /// <summary>
        /// The options array is stored as given, without copying, so later changes to the caller's
        /// array show through Options.
        /// </summary>
        internal JobData(IPaint paint, int program, int material, int[] options, int quantity, int id, bool jobProtected = false)
        {
            m_Paint = paint;
            _program = program;
            _material = material;
            _options = options;
            _quantity = quantity;
            _id = id;
            _protected = jobProtected;
        }

        public bool Protected
        {
            get
            {
                return _protected;
            }
        }

        #region IJobData Members

        public int Program
        {
            get { return _program; }
            set { _program = value; }
        }

        public int Material
        {
            get { return _material; }
            set { _material = value; }
        }

        public int[] Options
        {
            get { return _options; }
            set { _options = value; }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        /// <summary>
        /// ID has no setter and is fixed by the constructor.
        /// </summary>
        public int ID
        {
            get { return _id; }
        }

        #endregion

        /// <summary>
        /// Options are compared element by element; jobs with different option counts are not equal.
        /// </summary>
        public bool Equals(IJobData job)
        {
            // Fields are checked in order with an early exit. Position and Protected are not
            // compared, so the same job in a different queue slot still counts as equal. For
            // example, options [1,2] and [1,3] differ at element 1.
            if (ID != job.ID) return false;
            if (Program != job.Program) return false;
            if (Material != job.Material) return false;

            if (Options.Length != job.Options.Length) return false;
            for (int i = 0; i < job.Options.Length; i++)
                if (Options[i] != job.Options[i]) return false;

            if (Quantity != job.Quantity) return false;

            return true;
        }

        #region IJobData Members


        public IProgram GetProgram()
        {
            // A Program gets the mapping stored under "Program" and looks up its alias on every
            // Alias read.
            if (_program != -1)
                return new Program(_program, m_Paint.AliasMapping["Program"]);
            else
                return null;
        }

        public IMaterial GetMaterial()
        {
            if (_material != -1)
            {
                // Unlike a Program, a Material's alias is resolved once here, through GetAlias for
                // the material type, and then stored.
                string alias = m_Paint.AliasMapping.GetAlias(typeof(PluginAPI.Process.Paint.IMaterial), _material);
                return new Material(_material, alias);
            }
            else
                return null;

        }

        #endregion


        #region IJobData Members

        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        #endregion
    }

    class Material : IMaterial, IComparable
    {
        #region IMaterial members

        protected int _index;
        protected string _alias;

        public Material(int index, string alias)
        {
            _index = index;
            _alias = alias;
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public string Alias
        {
            get
            {
                return _alias;
            }
            set
            {
                _alias = value;
            }
        }

        #endregion

        public override string ToString()
        {
            // For example, index 3 with alias "Red" gives "3 - Red". An empty alias with index 3
            // gives "M3", and an empty alias with index 0 gives an empty string. A null alias is
            // not equal to "", so it gives "3 - ".
            if (Alias != "")
                return string.Format("{0} - {1}", Index, Alias);
            else if (_index != 0)
                return s_prefix + _index.ToString();

            return "";
        }

        public override bool Equals(object obj)
        {
            // Equality goes through CompareTo, so two Materials are equal when their indices
            // match, whatever their aliases.
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj is Material)
            {
                Material material = (Material)obj;
                if (_index > material._index) return 1;
                if (_index < material._index) return -1;
                return 0;
            }
            // Any non-Material, null included, compares as smaller instead of throwing, so Equals
            // returns false; Program.CompareTo throws in that case.
            return -1;
        }
        #endregion

        private static string s_prefix = "M";
    }

    class Program : IProgram, IComparable
    {
        #region IProgram Members
        private int _index;
        private static string m_ProgramPrefix = "M";
        private IMapping _aliasMapping;

        public static string ProgramPrefix
        {
            get { return m_ProgramPrefix; }
        }

        internal Program(
            int index,
            IMapping aliasMapping)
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
            get
            {
                // Without a mapping, index 4 reads as "Program4". With a mapping, the alias is
                // whatever the mapping returns for the index.
                if (_aliasMapping == null)
                    return String.Format("Program{0}", _index);
                else
                    return _aliasMapping[_index];
            }
        }

        public override string ToString()
        {
            // Without a mapping, index 5 gives "Program5" and index 0 gives an empty string. With
            // a mapping that returns "Base", index 5 gives "5 - Base".
            if (_aliasMapping != null && Alias != null && Alias.Length > 0)
                return string.Format("{0} - {1}", Index, Alias);
            else if (_index != 0)
                return "Program" + _index.ToString();

            return "";
        }

        #endregion
        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Any IProgram is accepted and compared by Index. Anything else, null included, throws
            // ArgumentException.
            IProgram program = obj as IProgram;
            if (program != null)
            {
                if (Index > program.Index) return 1;
                if (Index < program.Index) return -1;
                return 0;
            }

            throw new ArgumentException("object is not a Program");
        }
        #endregion
    }
}
