using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// A bead data record of the program: its name and its record items (name and value text, in
    /// the record's order), read from the module's data declaration of that name.
    /// </summary>
    public class BeadData
    {
        public BeadData(string name, List<KeyValuePair<string, string>> recordItems)
        {
            Name = name;
            RecordItems = recordItems;
        }

        public string Name { get; private set; }

        public List<KeyValuePair<string, string>> RecordItems { get; private set; }

        /// <summary>The bead data named so in the document; an empty record when it is not declared there.</summary>
        public static BeadData Create(Document document, string name)
        {
            Variable variable = RapidFacade.GetModuleVariable(document, name);
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
            if (variable != null && variable.Value != null)
            {
                int index = 0;
                foreach (RapidValue child in variable.Value.Children)
                {
                    items.Add(new KeyValuePair<string, string>("item" + index++, child.ToString()));
                }
            }
            return new BeadData(name, items);
        }
    }
}
