/*
 * Read-only display wrapper around a RawEntry that decodes the manufacturing and drawing numbers
 * from the hexadecimal RFID tag text and names the module article.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RawEntryVm : BindableBase
    {
        static string SN1_FORMAT = "534E01";                                        // SN1
        RawEntry _entry;

        public RawEntryVm(RawEntry x)
        {
            _entry = x;
        }

        public DateTime Timestamp { get { return _entry.Timestamp; } }

        public string RobotSerialNumber { get { return _entry.RobotSerialNumber; } }

        public string SystemName
        {
            get
            {
                if (_entry.SystemName == null)
                    return string.Empty;
                return _entry.SystemName;
            }
        }

        public string RfidTag { get { return _entry.RfidTag; } }

        public string ModuleArticle { get { return ConvertToModuleArticleString(_entry.ModuleArticle); } }

        public string ManufacturingNumber
        {
            get
            {
                // Bits 3 to 16 of the six hex digits at offset 18 give the five-digit part and
                // bits 17 to 23 give the prefix: for 0A0010, 0x10 >> 3 gives 2 and 0x0A0000 >> 17
                // gives 5, so the result is 500002. Tags shorter than 24 characters throw.
                var mH = Convert.ToInt32(RfidTag.Substring(18, 6), 16);
                int filterMH = 0x01FFF8;
                int manufacturingH = (mH & filterMH) >> 3;
                int filterM = 0xFE0000;
                int manufacturing = (mH & filterM) >> (5 * 4 - 3);
                return Convert.ToString(manufacturing) + manufacturingH.ToString("00000");
            }
        }

        public string DrawingNumber
        {
            get
            {
                // Replace drops every occurrence of SN1_FORMAT, so the offsets count in what
                // remains; if characters 6 to 9 are 0064 and character 10 is A, the result is
                // 00100-10.
                var dA = RfidTag.Replace(SN1_FORMAT, "");
                var dH = dA.Substring(6, 4);
                var dM = dA.Substring(10, 1);
                var i_dH = Convert.ToInt32(dH, 16);
                var i_dM = Convert.ToInt32(dM, 16);
                return i_dH.ToString("00000") + "-" + i_dM.ToString("00");
            }
        }

        /// <summary>
        /// Only bytes 0 to 2 have names and all other values give N/a; the text is not translated.
        /// </summary>
        public static string ConvertToModuleArticleString(byte moduleArticle)
        {
            switch (moduleArticle)
            {
                case 0:
                    return "Air Motor";
                case 1:
                    return "Bellcup";
                case 2:
                    return "Shaping nozzle";
                default:
                    return "N/a";
            }
        }
    }
}
