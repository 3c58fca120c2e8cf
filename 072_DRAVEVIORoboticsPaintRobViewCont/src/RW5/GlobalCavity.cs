/*
 * Exposes four controller data tags that all cavities share (material index, sequence, group and
 * name) and relays their changes to listeners. MaterialChange builds it after creating its server
 * group, because SetupServerTags adds the tags to that group. Each public event subscribes to its
 * tag's OnDataChanged only when its first handler is added, and unsubscribes when the last one is
 * removed. A tag change raises the matching event and then MaterialChange.FireCavityChanged, so
 * listeners on the owner hear about every shared-cavity change. The value properties return the
 * tag's current value cast to IList<IDataNode>.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    class GlobalCavity
    {
        /// <summary>
        /// Uses the same prefix as MaterialChange, so the tag names here are that prefix plus the
        /// suffixes passed in SetupServerTags.
        /// </summary>
        const string m_cavityTagPrefix = MaterialChange.MATERIAL_CHANGE_PREFIX;
        /// <summary>
        /// The owner: it supplies the server group the tags live in and receives FireCavityChanged
        /// after every tag update.
        /// </summary>
        MaterialChange m_materialChange;
        IPaint m_paint;

        #region Change events

        /// <summary>
        /// Backing delegates for the public events; each is null while it has no subscribers.
        /// </summary>
        private event ChangedEventHandler<GlobalCavity, IDataServerTag> m_MtrlIndexChanged;
        private event ChangedEventHandler<GlobalCavity, IDataServerTag> m_SequenceChanged;
        private event ChangedEventHandler<GlobalCavity, IDataServerTag> m_ValveNameChanged;
        private event ChangedEventHandler<GlobalCavity, IDataServerTag> m_ErrorChanged;
        private event ChangedEventHandler<GlobalCavity, IDataServerTag> m_ValveChanged;

        #endregion

        #region Server tags

        /// <summary>
        /// Stay null if SetupServerTags failed before reaching them.
        /// </summary>
        private IDataServerTag m_mtrlIndex;
        private IDataServerTag m_sequence;
        private IDataServerTag m_valveName;
        private IDataServerTag m_name;

        #endregion

        #region Constructor

         
        /// <summary>
        /// Requires materialChange.MaterialChangeGroup to exist already, since the tags are added
        /// to it right away.
        /// </summary>
        public GlobalCavity(MaterialChange materialChange, IPaint paint)
        {
            m_materialChange = materialChange;
            m_paint = paint;
            SetupServerTags();
        }

        private void SetupServerTags()
        {
            // The tags are added in order, so if one AddTag throws, it and the ones after it stay
            // null; the exception is logged and not rethrown.
            try
            {

                
                    m_mtrlIndex = MaterialChangeGroup.AddTag(m_cavityTagPrefix + "nCavityMtrlIndex");
                    m_sequence = MaterialChangeGroup.AddTag(m_cavityTagPrefix + "stCavitySequence");
                    m_valveName = MaterialChangeGroup.AddTag(m_cavityTagPrefix + "stCavityGroup");
                    m_name = MaterialChangeGroup.AddTag(m_cavityTagPrefix + "stCavityName");


            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Forwards to the owner so that every shared tag sits in the same group and update cycle.
        /// </summary>
        private IDataServerGroup MaterialChangeGroup
        {
            get
            {
                return m_materialChange.MaterialChangeGroup;
            }
        }

        #endregion

        #region MtrlIndex

        public event ChangedEventHandler<GlobalCavity, IDataServerTag> MtrlIndexChanged
        {
            add
            {
                // The data-change handler is attached only when this is the first subscriber, so
                // the tag never calls m_mtrlIndex_OnDataUpdate more than once per change. If the
                // tag was never created, handlers are still stored but never raised.
                if (m_MtrlIndexChanged == null || m_MtrlIndexChanged.GetInvocationList().Length < 1)
                {
                    if (m_mtrlIndex != null)
                    {
                        m_mtrlIndex.OnDataChanged += m_mtrlIndex_OnDataUpdate;
                    }
                }
                m_MtrlIndexChanged += value;
            }
            remove
            {
                m_MtrlIndexChanged -= value;
                // Detaches from the tag once the last subscriber is gone, so tag updates stop
                // reaching this object.
                if (m_MtrlIndexChanged == null || m_MtrlIndexChanged.GetInvocationList().Length < 1)
                {
                    if (m_mtrlIndex != null)
                    {
                        m_mtrlIndex.OnDataChanged -= m_mtrlIndex_OnDataUpdate;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same first-subscriber and last-subscriber rule as MtrlIndexChanged, for the
        /// sequence tag.
        /// </summary>
        public event ChangedEventHandler<GlobalCavity, IDataServerTag> SequenceChanged
        {
            add
            {
                if (m_SequenceChanged == null || m_SequenceChanged.GetInvocationList().Length < 1)
                {
                    if (m_sequence != null)
                    {
                        m_sequence.OnDataChanged += m_sequence_OnDataUpdate;
                    }
                }
                m_SequenceChanged += value;
            }
            remove
            {
                m_SequenceChanged -= value;
                if (m_SequenceChanged == null || m_SequenceChanged.GetInvocationList().Length < 1)
                {
                    if (m_sequence != null)
                    {
                        m_sequence.OnDataChanged -= m_sequence_OnDataUpdate;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same rule for the group tag held in m_valveName.
        /// </summary>
        public event ChangedEventHandler<GlobalCavity, IDataServerTag> ValveNameChanged
        {
            add
            {
                if (m_ValveNameChanged == null || m_ValveNameChanged.GetInvocationList().Length < 1)
                {
                    if (m_valveName != null)
                    {
                        m_valveName.OnDataChanged += m_valveName_OnDataUpdate;
                    }
                }
                m_ValveNameChanged += value;
            }
            remove
            {
                m_ValveNameChanged -= value;
                if (m_ValveNameChanged == null || m_ValveNameChanged.GetInvocationList().Length < 1)
                {
                    if (m_valveName != null)
                    {
                        m_valveName.OnDataChanged -= m_valveName_OnDataUpdate;
                    }
                }
            }
        }


        /// <summary>
        /// Raises the specific event first and then the owner's general change event. An exception
        /// thrown by a handler here propagates and skips FireCavityChanged.
        /// </summary>
        void m_mtrlIndex_OnDataUpdate(IDataServerTag tag)
        {
            if (m_MtrlIndexChanged != null)
            {
                m_MtrlIndexChanged(this, tag);
            }
            m_materialChange.FireCavityChanged();
        }

        void m_sequence_OnDataUpdate(IDataServerTag tag)
        {
            if (m_SequenceChanged != null)
            {
                m_SequenceChanged(this, tag);
            }
            m_materialChange.FireCavityChanged();
        }

        void m_valveName_OnDataUpdate(IDataServerTag tag)
        {
            if (m_ValveNameChanged != null)
            {
                m_ValveNameChanged(this, tag);
            }
            m_materialChange.FireCavityChanged();
        }

        void m_valve_OnDataUpdate(IDataServerTag tag)
        {
            if (m_ValveChanged != null)
            {
                m_ValveChanged(this, tag);
            }
            m_materialChange.FireCavityChanged();
        }

        #endregion

         
        /// <summary>
        /// Returns null when the tag value is not an IList&lt;IDataNode&gt;, and throws if the tag
        /// was never created.
        /// </summary>
        public IList<IDataNode> MtrlIndex
        {
            get
            {
                return m_mtrlIndex.Value as IList<IDataNode>;
            }
        }

        public IList<IDataNode> Sequence
        {
            get
            {
                return m_sequence.Value as IList<IDataNode>;
            }
        }

        public IList<IDataNode> ValveName
        {
            get
            {
                return m_valveName.Value as IList<IDataNode>;
            }
        }

        /// <summary>
        /// Strips double quotes from both ends and returns null unchanged. For example, the string
        /// "\"Red\"" becomes Red.
        /// </summary>
        internal string TrimRABString(string s)
        {
            return s == null ? s : s.Trim('"');
        }

        /// <summary>
        /// The name tag has no change event in this class, so callers read it on demand.
        /// </summary>
        public IList<IDataNode> Name
        {
            get
            {
                return m_name.Value as IList<IDataNode>;
            }
        }




    }
}
