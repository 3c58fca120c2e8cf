using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DRAVEVIO.Robotics.Paint.Rapid;
using Dravevio.Robotics.Parsers.Rapid.RobApi2;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// The RAPID look-ups and value texts the editor's commands use: a module's data declaration
    /// by name, numbers and records written back as RAPID text, positions and orientations read
    /// from record values, and the controller's standard zone and speed data.
    /// </summary>
    public static class RapidFacade
    {
        private static readonly NumberFormatInfo Invariant = CultureInfo.InvariantCulture.NumberFormat;

        /// <summary>The module-level data declaration named so (case-insensitive); null when none.</summary>
        public static Variable GetModuleVariable(Document document, string name)
        {
            if (document == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (Module module in document.Modules)
            {
                Variable variable = module.Variables.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
                if (variable != null)
                {
                    return variable;
                }
            }
            return null;
        }

        /// <summary>"[x,y,z]" with the given number of decimals, trailing zeros dropped.</summary>
        public static string BuildPositionValueString(Vector3 position, int decimals)
        {
            return "[" + Number(position.X, decimals) + "," + Number(position.Y, decimals) + "," + Number(position.Z, decimals) + "]";
        }

        /// <summary>The bead data record as RAPID text, items in order: "[v1,v2,...]".</summary>
        public static string BuildBeadDataValueString(List<RecordItem> recordItems)
        {
            return "[" + string.Join(",", recordItems.Select(i => i.Value)) + "]";
        }

        public static Vector3 ExtractPos(RapidValue value, string name, NumberFormatInfo formatInfo)
        {
            RapidValue pos = value[name];
            return new Vector3(Float(pos.Children[0], formatInfo), Float(pos.Children[1], formatInfo), Float(pos.Children[2], formatInfo));
        }

        /// <summary>The orient record [q1,q2,q3,q4] with q1 the scalar part.</summary>
        public static Quaternion ExtractOrient(RapidValue value, string name, NumberFormatInfo formatInfo)
        {
            RapidValue rot = value[name];
            return new Quaternion(Float(rot.Children[1], formatInfo), Float(rot.Children[2], formatInfo), Float(rot.Children[3], formatInfo), Float(rot.Children[0], formatInfo));
        }

        /// <summary>
        /// The controller's predefined zones (fine, z0 ... z200) as Zone elements with a Name
        /// attribute and one child per record item (name and value attributes).
        /// </summary>
        public static IEnumerable<XmlElement> GetStandardZoneData()
        {
            XmlDocument document = new XmlDocument();
            System.Reflection.Assembly assembly = typeof(RapidFacade).Assembly;
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("ZoneData.xml", StringComparison.OrdinalIgnoreCase));
            if (resource == null)
            {
                return Enumerable.Empty<XmlElement>();
            }
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            {
                document.Load(stream);
            }
            return document.DocumentElement.ChildNodes.OfType<XmlElement>().ToList();
        }

        /// <summary>The controller's predefined speeddata (v100, v500 ...): those of the parser's RAPID symbols (099 robapi2Data.xml).</summary>
        public static IEnumerable<string> GetStandardSpeedData()
        {
            return StandardSpeedData.Value;
        }

        private static readonly Lazy<List<string>> StandardSpeedData = new Lazy<List<string>>(() => RobApi2Data.LoadDefault().Result.Variables
            .Where(v => string.Equals(v.TypeName, "speeddata", StringComparison.OrdinalIgnoreCase)).Select(v => v.Name).ToList());

        /// <summary>Every routine of the document's modules, in module order.</summary>
        public static IEnumerable<Routine> GetRoutines(Document document)
        {
            return document.Modules.SelectMany(m => m.Routines);
        }

        public static Routine GetRoutine(Document document, string name)
        {
            return GetRoutines(document).FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The controller's predefined tooldata, offered when a program declares none.</summary>
        public static IEnumerable<string> GetStandardToolData()
        {
            return new[] { "tool0" };
        }

        private static string Number(float value, int decimals)
        {
            return Math.Round(value, decimals).ToString("0." + new string('#', Math.Max(decimals, 0)), Invariant);
        }

        private static float Float(RapidValue value, NumberFormatInfo formatInfo)
        {
            return (float)Convert.ToDouble(value.Value, formatInfo);
        }
    }
}
