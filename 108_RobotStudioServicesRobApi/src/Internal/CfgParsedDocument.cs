/*
 * Holds a parsed configuration file as its header line plus an ordered list of types, each with
 * instances made of attribute/value pairs. Two merge operations copy content in from another
 * parsed document: attribute values into matching instances, or whole instance lists per type.
 * Serialize writes the result back as text, with quoting and backslash line continuation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RobotStudio.Services.RobApi.Internal
{
    public class CfgParsedDocument
    {
        private const String _1whiteSpace = " ";
        private const String _6whiteSpaces = _1whiteSpace + _1whiteSpace + _1whiteSpace + _1whiteSpace + _1whiteSpace + _1whiteSpace;
        private readonly String _header;

        public List<CfgParsedType> Types { get; }

        public CfgParsedDocument(String header)
        {
            _header = header;
            Types = new List<CfgParsedType>();
        }

        /// <summary>
        /// Type names match case-insensitively; returns null when none matches.
        /// </summary>
        public CfgParsedType GetType(String typeName)
        {
            return Types.FirstOrDefault(t => t.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase));
        }

        public CfgParsedInstance GetInstance(String typeName, String instanceName)
        {
            var type = Types.FirstOrDefault(t => t.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase));
            return type?.GetInstance(instanceName);
        }

        public void ReplaceTypeAttributes(CfgParsedDocument sourceDoc, ReplaceSettings settings)
        {
            // Only attributes this instance already has are overwritten. Attributes found only in
            // the source are not added, and source instances with no same-named instance here are
            // skipped.
            foreach (var sourceType in sourceDoc.Types.Where(type => settings.ShouldReplace(type)))
            {
                foreach (var sourceInstance in sourceType.Instances)
                {
                    var thisInstance = GetInstance(sourceType.Name, sourceInstance.Name);
                    if (thisInstance != null)
                    {
                        // GetAttributeNames returns a copied list, so assigning Data[attr] inside
                        // this loop does not disturb the enumeration.
                        foreach (var attr in thisInstance.GetAttributeNames())
                        {
                            if (!settings.IsAttributeExcluded(thisInstance, attr) &&
                                sourceInstance.TryGetValue(attr, out var sourceValue))
                            {
                                thisInstance.Data[attr] = sourceValue;
                            }
                        }
                    }
                }
            }
        }

        public void ReplaceTypeInstances(CfgParsedDocument sourceDoc, string[] typeNames)
        {
            foreach (var typeName in typeNames)
            {
                var thisType = GetType(typeName);
                var sourceType = sourceDoc.GetType(typeName);

                if (thisType != null && sourceType != null)
                {
                    // Assigns the source document's list object itself, so both documents then
                    // share one Instances list.
                    thisType.Instances = sourceType.Instances;
                }
            }
        }

        public string Serialize()
        {
            var sb = new StringBuilder();

            sb.AppendLine(_header);

            foreach (var t in Types)
            {
                sb.AppendLine("#");
                sb.AppendLine(t.Name + ":");

                foreach (var i in t.Instances)
                {
                    sb.AppendLine();

                    int lineLength = 0;
                    bool allOnSingleLine = true;

                    foreach (var data in i.Data)
                    {
                        // Values are quoted unless they are null or parse as an invariant decimal
                        // or a bool. For example, 1.5 and TRUE stay bare while DO_1 becomes
                        // "DO_1"; a null value writes only the key and a space.
                        var strValue = data.Value != null &&
                                       !decimal.TryParse(data.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var _) &&
                                       !bool.TryParse(data.Value, out var _)
                            ? '"' + data.Value + '"'
                            : data.Value;

                        var str = "-" + data.Key + " " + strValue;

                        // lineLength sums attribute text only, not the separating spaces. For
                        // attributes 11, 20 and 25 characters long, the sums are 11 (written after
                        // six spaces), 31 (one space) and 56. At 56 the line ends with a
                        // backslash, the attribute goes on a new line indented six spaces, and the
                        // sum resets to 0.
                        lineLength += str.Length;

                        if (lineLength < 50)
                        {
                            sb.Append((lineLength == str.Length && allOnSingleLine
                                          ? _6whiteSpaces
                                          : _1whiteSpace) + str);
                        }
                        else
                        {
                            sb.AppendLine("\\");
                            sb.Append(_6whiteSpaces + str);
                            lineLength = 0;
                            allOnSingleLine = false;
                        }
                    }

                    sb.AppendLine();
                }
            }

            // TrimEnd drops the line break left after the last instance.
            return sb.ToString().TrimEnd();
        }
    }
}
