using System.Collections.Concurrent;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Data object for events. Need for endpoint interchange.
    /// </summary>
    internal class HtmlEventData
    {
        /// <summary>
        /// Quality
        /// </summary>
        public RwsResourceQuality Quality { get; private set; }

        /// <summary>
        /// KEy
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Value
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Quality defaults to Unavailable when the caller gives none.
        /// </summary>
        public HtmlEventData(string key, object value, RwsResourceQuality quality = RwsResourceQuality.Unavailable)
        {
            this.Key = key;
            this.Value = value;
            this.Quality = quality;
        }

        /// <summary>
        /// Just string version of value
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Throws when Value is null.
            return Value.ToString();
        }
    }
}
