/*
 * Presents painting materials and cavities to the plugin API. Material is a numbered material with
 * an optional alias, and it orders and equates by index alone. Cavity is a view onto one slot of a
 * shared GlobalCavity. It reads its material index, sequence, valve name and name from element
 * m_index of the GlobalCavity tag arrays, and it trims the strings through
 * GlobalCavity.TrimRABString. It turns GlobalCavity change events into its own events, with itself
 * as sender. File requests go to the owning MaterialChange.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    internal class Material : IMaterial, IComparable
    {
        #region data fields

        protected int _index;
        protected string _alias;

        #endregion

        #region constructor(s)

        public Material(int index, string alias)
        {
            _index = index;
            _alias = alias;
        }

        #endregion

        #region public properties

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        #endregion

        #region overridden functions

        public override string ToString()
        {
            // A non-empty alias gives, for example, "3 - Blue". A null alias also passes this test
            // and gives "3 - ". Without an alias, index 3 gives "M3", and index 0 gives an empty
            // string.
            if (Alias != "")
            {
                return String.Format("{0} - {1}", Index, Alias);
            }
            if (_index != 0)
            {
                return s_prefix + _index.ToString();
            }

            return "";
        }

        /// <summary>
        /// Equality follows CompareTo, so two materials with the same index but different aliases
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (CompareTo(obj) == 0);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region interface functions

        /// <summary>
        /// Only _index is compared: index 2 against index 5 gives -1. Any object that is not a
        /// Material, null included, gives -1, so such objects never compare equal to a Material.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Material)
            {
                Material other = (Material)obj;

                if (_index > other._index)
                    return 1;

                if (_index < other._index)
                    return -1;

                return 0;
            }
            else
            {
                return -1;
            }
        }

        #endregion

        #region private constants

        private static string s_prefix = "M";

        #endregion
    }

    public class Cavity : ICavity
    {
        #region constructors

        /// <summary>
        /// index is the zero-based slot in the GlobalCavity arrays. The change events are wired up
        /// before the constructor returns.
        /// </summary>
        internal Cavity(MaterialChange materialChange, int index, IPaint paint, 
            GlobalCavity globalCavity)
        {
            m_materialChange = materialChange;

            m_globalCavity = globalCavity;
            m_index = index;

            m_paint = paint;
            this.SetupServerTags();
        }

        #endregion

        #region privates methods

        /// <summary>
        /// A failed subscription is only logged, so the cavity is still built but raises no change
        /// events.
        /// </summary>
        private void SetupServerTags()
        {
            try
            {
                m_globalCavity.MtrlIndexChanged +=
                    new ChangedEventHandler<GlobalCavity,
                        DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag>(m_globalCavity_MtrlIndexChanged);
                m_globalCavity.SequenceChanged +=
                     new ChangedEventHandler<GlobalCavity,
                        DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag>(m_globalCavity_SequenceChanged);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// The tag argument is not inspected. Every Cavity attached to the same GlobalCavity raises
        /// its event on any change of the shared tag, and each one reports its own element as read
        /// through the property.
        /// </summary>
        private void m_globalCavity_SequenceChanged(GlobalCavity sender,
            DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag value)
        {
            if (m_sequenceChanged != null)
                m_sequenceChanged(this, this.Sequence);
        }

        private void m_globalCavity_MtrlIndexChanged(GlobalCavity sender,
            DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag value)
        {
            if (m_mtrlIndexChanged != null)
                m_mtrlIndexChanged(this, this.MtrlIndex);
        }

        #endregion

        #region public properties

        public int Index
        {
            // The value is one-based: slot 0 is reported as 1.
            get { return (m_index + 1); }
        }

        public int MtrlIndex
        {
            get
            {
                // The value stays 0 when the GlobalCavity or its array is null. It also stays 0
                // when indexing or conversion throws, and that exception is logged.
                int retVal = 0;

                try
                {
                    if ((m_globalCavity != null) &&
                        (m_globalCavity.MtrlIndex != null))
                    {
                        retVal = System.Convert.ToInt32(
                            m_globalCavity.MtrlIndex[m_index].Value);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }

                return retVal;
            }
        }
       
        public string Sequence
        {
            get 
            {
                // If the read throws, rabString stays null and is still handed to TrimRABString.
                string rabString = null;
                try
                {
                    rabString = m_globalCavity.Sequence[m_index].Value.ToString();
                }
                catch(Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }

                return m_globalCavity.TrimRABString(rabString);
            }
        }

        public string ValveName
        {
            get
            {
                string rabString = null;
                try
                {
                    rabString = (m_globalCavity.ValveName[m_index].Value).ToString();
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }

                return m_globalCavity.TrimRABString(rabString);
            }
        }

        public string Name
        {
            get
            {
                string rabString = null;
                try
                {
                    rabString = (m_globalCavity.Name[m_index].Value).ToString();
                }
                catch(Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }

                return m_globalCavity.TrimRABString(rabString);
            }
        }

        public CavityState State
        {
            get
            {
                CavityState retVal;

                // Any material index of 1 or more means READY: 3 gives READY. A value of 0 or
                // below is cast straight to CavityState, so -2 gives (CavityState)-2. MtrlIndex is
                // read separately for the test and for the cast.
                if (MtrlIndex >= 1)
                    return CavityState.READY;

                try
                {
                    retVal = (CavityState)MtrlIndex;
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    retVal = (CavityState)0;
                }

                return retVal;
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// All three file operations are handled by the MaterialChange that owns this cavity.
        /// </summary>
        internal IFile GetFile(string fileName)
        {
            return m_materialChange.GetFile(fileName);
        }

        internal IFile CreateFile(string fileName)
        {
            return m_materialChange.CreateFile(fileName);
        }

        internal void RemoveFile(string fileName)
        {
            m_materialChange.RemoveFile(fileName);
        }

        #endregion

        #region interface events

        /// <summary>
        /// The backing delegates are invoked from the GlobalCavity handlers above. A null delegate
        /// means no subscriber, and raising is then skipped.
        /// </summary>
        private ChangedEventHandler<ICavity, int> m_mtrlIndexChanged;

        public event ChangedEventHandler<ICavity, int> MtrlIndexChanged
        {
            add { m_mtrlIndexChanged += value; }
            remove { m_mtrlIndexChanged -= value; }
        }

        #endregion

        #region interface events

        private ChangedEventHandler<ICavity, string> m_sequenceChanged;

        public event ChangedEventHandler<ICavity, string> SequenceChanged
        {
            add { m_sequenceChanged += value; }
            remove { m_sequenceChanged -= value; }
        }

        #endregion

        #region private fields

        /// <summary>
        /// Shared by the cavities built on the same GlobalCavity. Every property reads element
        /// m_index of its arrays.
        /// </summary>
        private GlobalCavity m_globalCavity;

        #endregion

        #region private fields

        private int m_index;
        private MaterialChange m_materialChange;
        private IPaint m_paint;
  
        #endregion
    }

}
