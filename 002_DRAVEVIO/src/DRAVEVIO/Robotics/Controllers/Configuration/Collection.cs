namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;


    /// <summary>Represents a collection of nodes</summary>
    public abstract class Collection<T> : System.Collections.ObjectModel.Collection<T> where T : class, INode
    {
        /// <summary>Deletes all items in the collection</summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            _map.Clear();
        }

        /// <summary>Inserts an item into the collection</summary>
        /// <param name="index">Index</param>
        /// <param name="item">Item to insert</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// If index is greater than the collection length.
        /// If index is less the zero
        /// </exception>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            string text = item.Text;
            // Nodes with empty text stay in the list but are never indexed by text.
            if (text.Length > 0)
            {
                // If two items share the same text, the lookup keeps the last one inserted;
                // removing either of them then removes the lookup entry for both.
                if (_map.ContainsKey(text))
                {
                    _map[text] = item;
                }
                else
                {
                    _map.Add(text, item);
                }
            }
        }

        /// <summary>Removes an node from the collection</summary>
        /// <param name="index">Index</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// If index is greater than or equal to the collection length.
        /// If index is less the zero
        /// </exception>
        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);

            if (item != null && item.Text.Length > 0)
            {
                _map.Remove(item.Text);
            }
        }

        /// <summary>Sets an node in the collection</summary>
        /// <param name="index">Index</param>
        /// <param name="item">Item to insert</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// If index is greater than or equal to the collection length.
        /// If index is less the zero
        /// </exception>
        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);

            // The replacement item is indexed by its text in place of the old item.
            if (oldItem != null && oldItem.Text.Length > 0)
            {
                _map.Remove(oldItem.Text);
            }
            if (item != null && item.Text.Length > 0)
            {
                _map[item.Text] = item;
            }
        }

        /// <summary>
        /// Gets node on the specified text
        /// </summary>
        /// <param name="text">
        /// An node text.
        /// </param>
        /// <returns>
        /// An iterface to a node found otherwise null.
        /// </returns>
        public T this[string text]
        {
            get
            {
                // A missing text returns null rather than throwing, which lets callers chain
                // lookups with ??.
                if (!_map.ContainsKey(text))
                {
                    return null;
                }
                return _map[text];
            }
        }

        readonly Dictionary<string, T> _map = new Dictionary<string, T>();
    }

    /// <summary>Represents a document in memory</summary>
    /// <remarks>
    /// <para>
    /// A collection in .NET represents internally a simple collection.
    /// An collection is in RAPID represnted as a record which means that
    /// an collection in .NET is equal to a row of attributes in RAPID.
    /// </para>
    /// </remarks>
    [Serializable]
    public class Document : Collection<TypeNode>
    {
        string _controllerVersionHigh = String.Empty;
        string _controllerVersionLow = String.Empty;
        string _domain = String.Empty;
        string _version = String.Empty;
        string _properties = String.Empty;


        /// <summary>Gets or sets the RobotWare version (high version)</summary>
        public string ControllerVersionHigh
        {
            get { return _controllerVersionHigh; }
            set { _controllerVersionHigh = value; }
        }

        /// <summary>Gets or sets the RobotWare version (low version)</summary>
        public string ControllerVersionLow
        {
            get { return _controllerVersionLow; }
            set { _controllerVersionLow = value; }
        }

        /// <summary>Gets or sets the SYS name</summary>
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        /// <summary>Gets or sets the RobotStudio version</summary>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>Gets or sets the configuration unit properties</summary>
        public string UnitProperties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// Indicates whether the document is equal to another document.
        /// </summary>
        /// <param name="doc">
        /// Another document to compare to.
        /// </param>
        /// <returns>
        /// true if the objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(Document doc)
        {
            bool ret = false;
            // Also compares header fields and unit properties, then compares the types pairwise in
            // order, so the same types in a different order make the documents unequal.
            if (doc._domain == _domain && doc._version == _version &&
                    doc._controllerVersionHigh == _controllerVersionHigh &&
                    doc._controllerVersionLow == _controllerVersionLow &&
                    doc.Count == Count && doc._properties == _properties)
            {
                for (int n = 0; n < Count; n++)
                {
                    if (!this[n].Equals(doc[n]))
                    {
                        return false;
                    }
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Converts the document to its equivalent string representation.
        /// </summary>
        /// <returns>A string representing the document.</returns>
        public override string ToString()
        {
            return Domain;
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
