/*
 * Keeps a list of option codes, each an index number and an alias, backed by a two-column CSV file
 * that the paint object finds through its "OptionCode" alias mapping. The constructor finds the
 * file and loads its rows. Edits only mark entries in the stateful list as New or Removed, and
 * Save writes the whole enumerated list back to the file. When the file reports a change, the list
 * is rebuilt from disk, merged into the existing list, and subscribers to CollectionChangedEvent
 * are notified.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    using System.Collections;
    using PluginAPI.Process.Paint;
    using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Collection;
    using DRAVEVIO.Robotics.Paint.IO.File;
    using System.IO;
    using PluginAPI.Logger;
    using System;
    using PluginAPI.Replicator;
    using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings;

    public class OptionCodes :  IOptionCodes
    {
        private IOptionCodesCollectionChangedDelegate m_OnCollectionChangedEvent;
        /// <summary>
        /// The file currently in use; it is null when no mapping or file was found, and it is the
        /// only file whose FileChanged event is subscribed.
        /// </summary>
        private IFile m_file;
        /// <summary>
        /// Loaded once in the constructor and then updated in place by file-change merges rather
        /// than replaced.
        /// </summary>
        private ListWithState<OptionCode> m_optionCodes;

        private Paint m_paint;

        /// <summary>
        /// Both accessors use a compare-and-swap loop: they build the new delegate from the value
        /// just read and retry if another thread replaced the field in the meantime, so no
        /// concurrent subscription is lost.
        /// </summary>
        public event IOptionCodesCollectionChangedDelegate CollectionChangedEvent
        {
            add
            {
                IOptionCodesCollectionChangedDelegate oldHandler;
                IOptionCodesCollectionChangedDelegate currentHandler = m_OnCollectionChangedEvent;
                do
                {
                    oldHandler = currentHandler;
                    IOptionCodesCollectionChangedDelegate newHandler = (IOptionCodesCollectionChangedDelegate)System.Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<IOptionCodesCollectionChangedDelegate>(ref m_OnCollectionChangedEvent, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
            remove
            {
                IOptionCodesCollectionChangedDelegate oldHandler;
                IOptionCodesCollectionChangedDelegate currentHandler = m_OnCollectionChangedEvent;
                do
                {
                    oldHandler = currentHandler;
                    IOptionCodesCollectionChangedDelegate newHandler = (IOptionCodesCollectionChangedDelegate)System.Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<IOptionCodesCollectionChangedDelegate>(ref m_OnCollectionChangedEvent, newHandler, oldHandler);

                } while (currentHandler != oldHandler);
            }
        }

        internal OptionCodes(Paint paint)
        {
            this.m_paint = paint;
            LoadOptionCodes();
        }

        /// <summary>
        /// Returns null rather than throwing when no entry has the given index.
        /// </summary>
        public IOptionCode this[int optionCodeIndex]
        {
            get { return GetByIndex(optionCodeIndex); }
        }

        /// <summary>
        /// The argument must be an OptionCode or null, because the cast throws for any other
        /// IOptionCode implementation.
        /// </summary>
        public bool Contains(IOptionCode optionCode)
        {
            return m_optionCodes.Contains((OptionCode)optionCode);
        }

        public int Count
        {
            get { return m_optionCodes.Count; }
        }

        /// <summary>
        /// The array has one slot more than there are entries, so at least one index from 1 to
        /// Count+1 is always free. For example, indexes 1, 2 and 4 give four slots, slot 3 stays
        /// unmarked, and 3 is returned.
        /// </summary>
        public int GetNextIndex()
        {
            // Go through all indexes to find the lowest unused value
            bool[] usedIndexes = new bool[m_optionCodes.RealList.Count + 1];
            foreach (OptionCode oc in m_optionCodes.RealList)
            {
                // Indexes of zero or less, and indexes above the slot count, cannot block a slot
                // and are ignored.
                if (oc.Index <= usedIndexes.Length && oc.Index > 0)
                {
                    usedIndexes[oc.Index - 1] = true;
                }
            }
            for (int i = 1; i <= usedIndexes.Length; i++)
            {
                if (!usedIndexes[i - 1])
                {
                    return i;
                }
            }
            return usedIndexes.Length + 1;
        }

        public IOptionCode AddDefault()
        {
            OptionCode optionCode = new OptionCode(GetNextIndex(), "", ListWithStateObjectStates.New);
            m_optionCodes.AddNew(optionCode);
            return optionCode;
        }

        /// <summary>
        /// Only OptionCode instances are added, and they are re-marked New whatever their state
        /// was. Other implementations add nothing and return null.
        /// </summary>
        public IOptionCode AddOptionCode(IOptionCode optionCode)
        {
            OptionCode optionCodeClass = optionCode as OptionCode;
            if (optionCodeClass != null)
            {
                optionCodeClass.SetState(ListWithStateObjectStates.New);
                m_optionCodes.AddNew(optionCodeClass);
            }
            return optionCodeClass;
        }

        /// <summary>
        /// No check is made for an existing entry with the same index, so duplicates can be added.
        /// </summary>
        public IOptionCode AddOptionCode(int optionCodeIndex, string alias)
        {
            OptionCode optionCode = new OptionCode(optionCodeIndex, alias, ListWithStateObjectStates.New);
            m_optionCodes.AddNew(optionCode);
            return optionCode;
        }

        /// <summary>
        /// Removal goes by index, so every entry sharing this code's index is marked as well.
        /// </summary>
        public void RemoveOptionCode(IOptionCode optionCode)
        {
            if (optionCode != null)
            {
                RemoveOptionCode(optionCode.Index);
            }
        }

        /// <summary>
        /// Entries are only marked Removed, not taken out of the list; every match is marked, not
        /// just the first.
        /// </summary>
        public void RemoveOptionCode(int optionCodeIndex)
        {
            foreach (OptionCode oc in this)
            {
                if (oc.Index == optionCodeIndex)
                {
                    oc.SetState(ListWithStateObjectStates.Removed);
                }
            }
        }

        public bool Save()
        {
            // Looks the file up again before writing, in case the mapping changed since loading.
            // The change handler moves to the file found, so it stays attached once.
            LoadFile();

            if (m_file == null)
                return false;

            CSV csv = new CSV();
            int nextRow = 0;
            foreach (IOptionCode optionCode in m_optionCodes)
            {
                // The row written to is the value AddRow returns, less one. Column 0 holds the
                // index and column 1 the alias, the same layout CreateOptionCodeListFromCSV reads.
                nextRow = csv.AddRow(2) - 1;
                csv.Set(0, nextRow, optionCode.Index.ToString());
                csv.Set(1, nextRow, optionCode.Alias);
            }
            Stream s = null;

            // A failed write is logged and reported as false. The stream is closed in either case,
            // and entry states are left as they were.
            try
            {
                s = m_file.GetWriteStream();
                csv.Save(s);
            }
            catch (Exception e)
            {
                Internal.LogException(e);
                return false;
            }
            finally
            {
                if (s != null)
                    s.Close();
            }
            return true;
        }

        /// <summary>
        /// Returns the first match in enumeration order, or null.
        /// </summary>
        public IOptionCode GetByIndex(int optionCodeIndex)
        {
            foreach (IOptionCode optionCode in this)
            {
                if (optionCode.Index == optionCodeIndex)
                    return optionCode;
            }
            return null;
        }

        /// <summary>
        /// Loads the option codes from the option code file
        /// </summary>
        private void LoadOptionCodes()
        {
            try
            {
                LoadFile();
                m_optionCodes = CreateOptionCodeList();
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
        }

        private ListWithState<OptionCode> CreateOptionCodeList()
        {
            CSV csv = LoadCSVFile();
            return CreateOptionCodeListFromCSV(csv);
        }

        /// <summary>
        /// Returns null when there is no file, which gives an empty list. A read failure is logged,
        /// and the CSV object is still returned with whatever it holds.
        /// </summary>
        private CSV LoadCSVFile()
        {
            CSV file = null;
            Stream s = null;

            try
            {
                if (m_file != null)
                {
                    file = new CSV();
                    s = m_file.GetReadStream();
                    file.Load(s);
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
            finally
            {
                try
                {
                    if (s != null)
                        s.Close();
                }
                catch (Exception e)
                {
                    Internal.LogException(e);
                }
            }

            return file;
        }

        private ListWithState<OptionCode> CreateOptionCodeListFromCSV(CSV csv)
        {
            ListWithState<OptionCode> optionCodes = new ListWithState<OptionCode>();
            if (csv == null)
                return optionCodes;
            try
            {
                for (int row = 0; row < csv.RowCount; ++row)
                {
                    // Each row has its own handler, so a row whose first cell is not a number is
                    // logged and skipped while the other rows still load.
                    try
                    {
                        optionCodes.AddUnchanged(new OptionCode(Convert.ToInt32(csv.Get(0, row)), csv.Get(1, row), ListWithStateObjectStates.Unchanged));
                    }
                    catch (Exception e)
                    {
                        Internal.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
            return optionCodes;
        }

        /// <summary>
        /// If the mapping is missing, m_file keeps its previous value. If the lookup returns null,
        /// m_file becomes null and no handler is attached.
        /// </summary>
        private void LoadFile()
        {
            try
            {
                Mapping map = m_paint.AliasMapping["OptionCode"] as Mapping;
                if (map != null)
                {
                    // The handler is detached from the old file before the lookup, so a repeated
                    // call never leaves it attached twice or on a file no longer used.
                    if (m_file != null)
                        m_file.FileChanged -= new EventHandler<FileChangedEventArgs>(m_file_FileChanged);
                    m_file = m_paint.GetFile(map.FilePath);
                    if (m_file != null)
                        m_file.FileChanged += new EventHandler<FileChangedEventArgs>(m_file_FileChanged);
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
        }

        private void m_file_FileChanged(object sender, FileChangedEventArgs e)
        {
            try
            {
                // Only Changed notifications reload the list; every other change type is ignored.
                if (e.FileChangeType == FileChangedType.Changed)
                {
                    ListWithState<OptionCode> newOptionCodes = CreateOptionCodeList();
                    // The rebuilt list is merged into the existing one with Update instead of
                    // replacing the field.
                    m_optionCodes.Update(newOptionCodes);
                    FireCollectionChangedEvent();
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        private void FireCollectionChangedEvent()
        {
            if (m_OnCollectionChangedEvent != null)
            {
                m_OnCollectionChangedEvent(this, new EventArgs());
            }
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return m_optionCodes.GetEnumerator();
        }

        #endregion
    }
}
