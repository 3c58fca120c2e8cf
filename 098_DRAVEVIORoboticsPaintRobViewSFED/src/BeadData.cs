using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// A bead data record of the program: its name and its record items (type and value text, in
    /// the record's order), read from the module's data declaration of that name or from an inline
    /// value. Bead data the program only names (declared in the robot's system file) is read-only here.
    /// </summary>
    public class BeadData
    {
        public BeadData(string name, List<RecordItem> recordItems)
        {
            Name = name;
            RecordItems = recordItems;
        }

        /// <summary>The record from its RAPID value text, "[item,item,...]".</summary>
        public BeadData(string name, string value, bool isReadOnly, bool isInlined)
            : this(name, Parse(value))
        {
            ReadOnly = isReadOnly;
            Inline = isInlined;
        }

        public string Name { get; private set; }

        public bool ReadOnly { get; private set; }

        public bool Inline { get; private set; }

        public List<RecordItem> RecordItems { get; private set; }

        /// <summary>The bead data named so in the document; an empty, read-only record when it is not declared there.</summary>
        public static BeadData Create(Document document, string name)
        {
            Variable variable = RapidFacade.GetModuleVariable(document, name);
            if (variable == null || variable.Value == null)
            {
                return new BeadData(name, new List<RecordItem>()) { ReadOnly = true };
            }
            return new BeadData(name, variable.Value.ToString(), false, false);
        }

        public override string ToString()
        {
            return RapidFacade.BuildBeadDataValueString(RecordItems);
        }

        /// <summary>The top-level items of "[a,"b",[c,d]]": strings are "string", TRUE/FALSE "bool", the rest "num".</summary>
        private static List<RecordItem> Parse(string value)
        {
            List<RecordItem> items = new List<RecordItem>();
            string text = (value ?? "").Trim();
            if (text.StartsWith("[") && text.EndsWith("]"))
            {
                text = text.Substring(1, text.Length - 2);
            }
            StringBuilder item = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (char c in text + ",")
            {
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '[') depth++;
                else if (!quoted && c == ']') depth--;
                if (c == ',' && !quoted && depth == 0)
                {
                    string v = item.ToString().Trim();
                    if (v.Length > 0)
                    {
                        string upper = v.ToUpperInvariant();
                        items.Add(new RecordItem(v.StartsWith("\"") ? "string" : upper == "TRUE" || upper == "FALSE" ? "bool" : "num", v));
                    }
                    item.Clear();
                }
                else
                {
                    item.Append(c);
                }
            }
            return items;
        }
    }
}
