/*
 * Immutable holder pairing a key with an untyped value and its resource quality; quality defaults
 * to Unavailable when the caller gives none, and ToString shows only the value.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    internal class HtmlEventData
    {
        public RwsResourceQuality Quality { get; private set; }
        public string Key { get; private set; }

        public object Value { get; private set; }
        public HtmlEventData(string key, object value, RwsResourceQuality quality = RwsResourceQuality.Unavailable)
        {
            Key = key;
            Value = value;
            Quality = quality;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
