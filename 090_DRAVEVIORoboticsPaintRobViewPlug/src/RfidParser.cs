/*
 * Checks hex RFID tag strings in the SN1 layout and turns them into RfidEntry objects carrying
 * only the tag and module article. The caller fills in timestamp, robot and system. The two
 * helpers below decode hex.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RfidParser
    {
        private static string SN1_FORMAT = "534E01"; // This is the header if using the format SN
        /// <summary>
        /// 24 hex digits make 96 bits.
        /// </summary>
        private static int EPC96_LENGTH = 24;

        public static RfidEntry ParseSN1(string tag)
        {
            // The tag is upper-cased before storage, so the same tag read in either case compares
            // equal later.
            tag = tag.ToUpper();

            if (tag.Length != EPC96_LENGTH)
            {
                Internal.LogDebugMessage("Rfid", string.Format(
                    "Wrong format on rfid tag, wrong length, expected {0} found {1}", EPC96_LENGTH, tag.Length));
                return null;
            }

            if (!tag.StartsWith(SN1_FORMAT, System.StringComparison.OrdinalIgnoreCase))
            {
                Internal.LogDebugMessage("Rfid", string.Format(
                    "Wrong format on rfid tag header, expcted {0}, found {1}", SN1_FORMAT, tag.Substring(0,6)));
                return null;
            }

            RfidEntry entry = new RfidEntry
            {
                RfidTag = tag
            };

            tag = tag.Replace(SN1_FORMAT, ""); // Remove all headers so only data remains

            // The module article is the first two hex digits left after every header occurrence is
            // removed. For example, "0A" gives 10.
            entry.ModuleArticle = StringToByteArrayFastest(tag.Substring(0,2))[0];

            return entry;
        }

        /// <summary>
        /// Each pair of digits becomes one byte, high nibble first. For example, "3F" gives 3×16+15
        /// = 63.
        /// </summary>
        public static byte[] StringToByteArrayFastest(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new System.Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        public static int GetHexVal(char hex)
        {
            int val = (int)hex;
            // '0'–'9' (48–57) minus 48 gives 0–9. 'A'–'F' (65–70) minus 55 gives 10–15. 'a'–'f'
            // minus 87 gives 10–15.
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }
    }
}
