/*
 * Holds one configuration type: its Name, an optional TypeName taken from a header such as "A =
 * B:", and its instances in file order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotStudio.Services.RobApi.Internal
{
    public class CfgParsedType
    {
        public String Name;
        public String TypeName;
        public List<CfgParsedInstance> Instances = new List<CfgParsedInstance>();

        public CfgParsedInstance GetInstance(string instanceName)
        {
            // Unlike type lookup in the document, instance names compare case-sensitively.
            return Instances.FirstOrDefault(t => t.Name == instanceName);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
