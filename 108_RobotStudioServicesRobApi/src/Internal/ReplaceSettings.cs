/*
 * Controls CfgParsedDocument.ReplaceTypeAttributes: which types take part, with null meaning all
 * of them, and which attributes of named instances are left alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotStudio.Services.RobApi.Internal
{
    public class ReplaceSettings
    {
        private readonly String[] _typesToReplace;
        private readonly Dictionary<String, List<String>> _attributesToExclude = new Dictionary<String, List<String>>();

        public ReplaceSettings(String[] typesToReplace = null)
        {
            _typesToReplace = typesToReplace;
        }

        public bool ShouldReplace(CfgParsedType type)
        {
            // Type names compare case-sensitively here.
            return _typesToReplace?.Contains(type.Name) ?? true;
        }

        public void AddExclusion(string instanceName, List<String> attributesToExclude)
        {
            // Adding the same instance name twice throws, because Dictionary.Add rejects duplicate
            // keys.
            _attributesToExclude.Add(instanceName, attributesToExclude);
        }

        public bool IsAttributeExcluded(CfgParsedInstance instance, String attributeName)
        {
            // The instance needs a name, because a null key makes the dictionary lookup throw.
            // Attribute names match case-sensitively.
            return _attributesToExclude != null &&
                _attributesToExclude.TryGetValue(instance.Name, out var attrs) &&
                    attrs.Contains(attributeName);
        }
    }
}
