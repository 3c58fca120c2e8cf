using System;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    /// <summary>
    /// Clipboard entries are plain text of the form "&lt;type tag&gt;|&lt;payload&gt;", so Get can
    /// tell values from instructions by the part before the first '|'.
    /// </summary>
    public class Clipboard
    {
        public enum Result
        {
            OK,
            NoData,
            InvalidType
        };

        /// <summary>
        /// Puts a rapid item to clipboard. Deserializes the item to clipboard.
        /// </summary>
        /// <param name="item">Rapid item</param>
        /// <returns>True if rapid item was deserialized to clipboard successfully</returns>
        public static bool Put(RapidItem item)
        {
            if (item == null) return false;

            // InstructionArgument is tested first, so an item that is both an argument and an
            // instruction is always stored as a value.
            InstructionArgument argument = item as InstructionArgument;
            if (argument != null)
            {
                StringBuilder _sb = new StringBuilder();
                // The tag embeds the element type name in brackets, so GetRapidValue only accepts
                // text copied from an argument of the same TypeName.
                _sb.Append(typeof(RapidValue).ToString());
                _sb.Append('[');
                _sb.Append(argument.TypeName);
                _sb.Append(']');
                _sb.Append('|');
                _sb.Append(argument.Value.ToString());
                // Nothing is written to the clipboard when the item is null or of another kind,
                // and the method then returns false.
                System.Windows.Forms.Clipboard.SetDataObject(_sb.ToString());
                return true;

            }
            Instruction cmd = item as Instruction;
            if (cmd != null)
            {
                StringBuilder _sb = new StringBuilder();
                _sb.Append(typeof(Instruction).ToString());
                _sb.Append('|');
                _sb.Append(cmd.ToString());
                System.Windows.Forms.Clipboard.SetDataObject(_sb.ToString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forms a string from the clipboard keeping in mind the object type
        /// </summary>
        /// <param name="type">Type of the object</param>
        /// <param name="result">Clipboard output formatted as string</param>
        /// <returns>Result status (OK, NoData, InvalidType)</returns>
        private static Result Get(string type, out string result)
        {
            // Every non-OK return leaves result as the empty string.
            result = string.Empty;

            System.Windows.Forms.IDataObject iData = System.Windows.Forms.Clipboard.GetDataObject();
            if (iData == null)
                return Result.NoData;

            if (!iData.GetDataPresent(System.Windows.Forms.DataFormats.StringFormat))
                return Result.NoData;

            string str = (string)iData.GetData(System.Windows.Forms.DataFormats.StringFormat);

            if (str == null)
                return Result.NoData;
            if (str.Length == 0)
                return Result.NoData;

            // Only the first '|' separates tag and payload; later '|' characters stay inside the
            // payload.
            int i = str.IndexOf('|');
            if (i == -1)
                return Result.InvalidType;
            // The tag comparison is ordinal and case-sensitive, so any change to the tag format in
            // Put must be matched here.
            if (str.Substring(0, i).Equals(type))
            {
                result = str.Substring(i + 1);
                return Result.OK;
            }
            else
                return Result.InvalidType;
        }

        /// <summary>
        /// Forms a string from the clipboard that is a value of type
        /// </summary>
        /// <param name="type">Type of the value</param>
        /// <param name="result">Clipboard output formatted as string</param>
        /// <returns>Result status (OK, NoData, InvalidType)</returns>
        public static Result GetRapidValue(string type, out string result)
        {
            // Must build the same "type[TypeName]" tag that Put writes for an InstructionArgument.
            StringBuilder _sb = new StringBuilder();
            _sb.Append(typeof(RapidValue).ToString());
            _sb.Append('[');
            _sb.Append(type);
            _sb.Append(']');
            return Get(_sb.ToString(), out result);
        }

        /// <summary>
        /// Forms a string from the clipboard that is a rapid instruction
        /// </summary>
        /// <param name="result">Clipboard output formatted as string</param>
        /// <returns>Result status (OK, NoData, InvalidType)</returns>
        public static Result GetRapidInstruction(out string result)
        {
            return Get(typeof(Instruction).ToString(), out result);
        }
    }
}
