/*
 * Holds one event log message argument as an integer, a float or a string, with a private kind tag
 * telling ToString which value to format.
 */
namespace Adapters
{
    public struct EventLogMessageArgument
    {
        private int _int;
        private float _float;
        private string _text;
        /// <summary>
        /// Picks the field ToString reads; a default-initialized instance has kind Int32 and value
        /// 0, so it formats as "0".
        /// </summary>
        private Type _type;

        public EventLogMessageArgument(int value)
        {
            _int = value;
            _float = 0.0f;
            _text = null;
            _type = Type.Int32;
        }

        public EventLogMessageArgument(float value)
        {
            _int = 0;
            _float = value;
            _text = null;
            _type = Type.Single;
        }

        public EventLogMessageArgument(string text)
        {
            _int = 0;
            _float = 0.0f;
            _text = text;
            _type = Type.Text;
        }
        public override string ToString()
        {
            switch (_type)
            {
                case Type.Int32:
                    return this._int.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // Invariant culture keeps output machine-independent, e.g. 1.5f gives "1.5", never
                // "1,5".
                case Type.Single:
                    return this._float.ToString(System.Globalization.CultureInfo.InvariantCulture);

                case Type.Text:
                    // A null text argument yields null here.
                    return this._text;

                default:
                    return this.ToString();
            }
        }

        private enum Type
        {
            Int32,
            Single,
            Text
        }
    }
}
