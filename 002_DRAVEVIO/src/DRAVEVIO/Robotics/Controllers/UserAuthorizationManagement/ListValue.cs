/*
 * Keeps a list of strings in a plain array that is rebuilt on every change, and that array
 * serializes as repeated Value elements. Each public mutator calls DemandWriteAccess and then a
 * private helper, and Lock makes the list read-only. The array is null for a new or cleared list.
 * Add handles null by starting from an empty array, while Insert, Remove and RemoveAt expect a
 * non-null array.
 */
using System;
using System.CodeDom;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement
{
    public class ListValue : ReadOnlyObject
    {
        public ListValue()
        {
        }

        public ListValue(string[] value)
        {
            _value = value;
        }

        [XmlElement("Value")]
        public string[] Value
        {
            get { return _value; }
            set
            {
                DemandWriteAccess();
                _value = value;
            }
        }

        /// <summary>
        /// Returns the index of the new element, which equals the old length because the element is
        /// appended.
        /// </summary>
        public int Add(string value)
        {
            DemandWriteAccess();
            return AddElement(value);
        }

        public int IndexOf(string value)
        {
            return ElementIndexOf(value);
        }

        public void Insert(int index, string value)
        {
            DemandWriteAccess();
            InsertElement(index, value);
        }

        public void Remove(string value)
        {
            DemandWriteAccess();
            RemoveElement(value);
        }

        public void RemoveAt(int value)
        {
            DemandWriteAccess();
            RemoveElementAt(value);
        }

        public void Clear()
        {
            DemandWriteAccess();
            ClearElements();
        }

        public bool Contains(string value)
        {
            return ContainsElement(value);
        }

        internal void Lock()
        {
            SetReadOnly();
        }

        #region private

        /// <summary>
        /// Copies every existing element into an array one slot longer and puts the new element
        /// last; for ["a","b"] and "c", i reaches 2, so the result is ["a","b","c"] and 2 is
        /// returned.
        /// </summary>
        private int AddElement(string element)
        {
            Argument.CheckString(element, "element");

            if (_value == null)
            {
                _value = new string[0];
            }

            var tmp = new string[_value.Length + 1];
            var i = 0;
            
            foreach (var s in _value)
            {
                tmp[i++] = s;
            }

            tmp[i] = element;

            _value = tmp;

            return i;
        }

        /// <summary>
        /// Only positions 0 to Length-1 are accepted, so Insert cannot append at the end; Add does
        /// that. For ["a","b","c"], index 1 and "x": the first loop copies "a", "x" goes to
        /// position 1, and the second loop copies "b" and "c" to positions 2 and 3.
        /// </summary>
        private void InsertElement(int index, string element)
        {
            Argument.CheckString(element, "element");

            if (index >= 0 && index < _value.Length)
            {
                var tmp = new string[_value.Length + 1];

                for (var i = 0; i < index; i++)
                {
                    tmp[i] = _value[i];
                }

                tmp[index] = element;

                var j = index;

                for (var i = index + 1; i < tmp.Length; i++)
                {
                    tmp[i] = _value[j++];
                }

                _value = tmp;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        private void RemoveElement(string element)
        {
            Argument.CheckString(element, "element");

            // Sized for exactly one removal; only the first occurrence of the value is removed.
            var tmp = new string[_value.Length - 1];
            var found = false;
            var i = 0;

            // The match is skipped only while found is false, so later duplicates stay; removing
            // "b" from ["a","b","b"] gives ["a","b"].
            foreach (var s in _value)
            {
                if (found || s != element)
                {
                    tmp[i++] = s;
                }
                else
                {
                    found = true;
                }
            }

            // When nothing matched, the new array is dropped and _value keeps its old contents.
            if (!found)
            {
                throw new IndexOutOfRangeException();
            }

            _value = tmp;
        }

        /// <summary>
        /// For ["a","b","c"] and index 1, j counts every position and only position 1 is skipped,
        /// which gives ["a","c"].
        /// </summary>
        private void RemoveElementAt(int index)
        {
            if (index >= 0 && index < _value.Length)
            {
                var tmp = new string[_value.Length - 1];
                var i = 0;
                var j = 0;

                foreach (var s in _value)
                {
                    if (j++ != index)
                    {
                        tmp[i++] = s;
                    }
                }

                _value = tmp;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// This sets null rather than an empty array, so Value reads null after Clear, and IndexOf
        /// and Contains treat null as no elements.
        /// </summary>
        private void ClearElements()
        {
            _value = null;
        }

        private int ElementIndexOf(string element)
        {
            Argument.CheckString(element, "element");

            var index = -1;

            if (_value != null)
            {
                for (var i = 0; i < _value.Length; i++)
                {
                    if (_value[i] == element)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        private bool ContainsElement(string element)
        {
            Argument.CheckString(element, "element");

            var contains = false;

            if (_value != null)
            {
                foreach (var s in _value)
                {
                    if (s == element)
                    {
                        contains = true;
                    }
                }
            }

            return contains;
        }

        #endregion

        #region Members

        private string[] _value;

        #endregion
    }
}
