using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util
{
    /// <summary>
    /// The kind of a <see cref="Diff"/> entry.
    /// </summary>
    public enum Operation
    {
        DELETE,
        INSERT,
        EQUAL
    }

    /// <summary>
    /// A pair whose items can be changed after creation.
    /// </summary>
    public class MutableTuple<T, T2>
    {
        public MutableTuple(T first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T First { get; set; }

        public T2 Second { get; set; }
    }

    /// <summary>
    /// A triple whose items can be changed after creation.
    /// </summary>
    public class MutableTuple<T, T2, T3> : MutableTuple<T, T2>
    {
        public MutableTuple(T first, T2 second, T3 third)
            : base(first, second)
        {
            Third = third;
        }

        public T3 Third { get; set; }
    }

    /// <summary>
    /// Reads and writes an object of type T as an XML file.
    /// </summary>
    public class GenericXmlSerializer<T>
    {
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(T));

        public T Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (T)_serializer.Deserialize(stream);
            }
        }

        public void Save(string path, T obj)
        {
            using (var stream = File.Create(path))
            {
                _serializer.Serialize(stream, obj);
            }
        }
    }

    [Flags]
    public enum NaturalComparerOptions
    {
        None = 0,
        /// <summary>Letters are compared without regard to case.</summary>
        IgnoreCase = 1,
        /// <summary>Text runs are compared with the current culture instead of ordinally.</summary>
        StringCompare = 2,
        /// <summary>Keys that are equal in natural order are ordered by plain string comparison.</summary>
        InsertStringComparer = 4
    }

    /// <summary>
    /// Orders items by a text key in natural order: runs of digits compare by their number, so
    /// "file2" comes before "file10".
    /// </summary>
    public class NaturalComparer<T> : IComparer<T>
    {
        private static readonly Regex _parts = new Regex(@"\d+|\D+", RegexOptions.Compiled);
        private readonly Func<T, string> _key;
        private readonly NaturalComparerOptions _options;
        private readonly bool _descending;

        public NaturalComparer(Func<T, string> key)
            : this(key, NaturalComparerOptions.None)
        {
        }

        public NaturalComparer(Func<T, string> key, NaturalComparerOptions options)
            : this(key, options, false)
        {
        }

        public NaturalComparer(Func<T, string> key, NaturalComparerOptions options, bool descending)
        {
            _key = key;
            _options = options;
            _descending = descending;
        }

        public int Compare(T x, T y)
        {
            int result = CompareKeys(_key(x) ?? string.Empty, _key(y) ?? string.Empty);
            return _descending ? -result : result;
        }

        private int CompareKeys(string a, string b)
        {
            bool ignoreCase = (_options & NaturalComparerOptions.IgnoreCase) != 0;
            MatchCollection pa = _parts.Matches(a);
            MatchCollection pb = _parts.Matches(b);
            for (int i = 0; i < pa.Count && i < pb.Count; i++)
            {
                string sa = pa[i].Value;
                string sb = pb[i].Value;
                int result;
                if (char.IsDigit(sa[0]) && char.IsDigit(sb[0]))
                {
                    string na = sa.TrimStart('0');
                    string nb = sb.TrimStart('0');
                    result = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
                }
                else if ((_options & NaturalComparerOptions.StringCompare) != 0)
                {
                    result = string.Compare(sa, sb, ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
                }
                else
                {
                    result = string.Compare(sa, sb, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
                }
                if (result != 0)
                {
                    return result;
                }
            }
            int count = pa.Count.CompareTo(pb.Count);
            if (count == 0 && (_options & NaturalComparerOptions.InsertStringComparer) != 0)
            {
                return string.CompareOrdinal(a, b);
            }
            return count;
        }
    }

    /// <summary>
    /// An equality comparer given by a function.
    /// </summary>
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;

        public LambdaComparer(Func<T, T, bool> equals)
        {
            _equals = equals;
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        /// <summary>
        /// Every item gets the same hash, so that only the function decides equality.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }
    }

    /// <summary>
    /// An <see cref="ICommand"/> given by an action and an optional condition.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
