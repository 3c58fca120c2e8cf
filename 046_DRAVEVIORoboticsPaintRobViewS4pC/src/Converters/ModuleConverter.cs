			using DRAVEVIO.Robotics.Paint.Rapid;
using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters
{
	/// <summary>
	/// Analyze the module and eventually add module-specific code to the new document
	/// </summary>
    class ModuleConverter
	{
        /// <summary>
        /// The module takes the name of the new file (IRC5 loads a module by its file), and the
        /// "%%%" header block of an S4 program file is dropped.
        /// </summary>
        public List<IConverterMessage> Convert(Document document, string newFilePath)
        {
            List<IConverterMessage> messages = new List<IConverterMessage>();
            string newName = Path.GetFileNameWithoutExtension(newFilePath);

            if (document.Modules.Count == 0)
            {
                messages.Add(ConverterMessage.CreateError(0, "No module found"));
                return messages;
            }
            Module module = document.Modules[0];
            if (!module.Name.Equals(newName, StringComparison.OrdinalIgnoreCase))
            {
                messages.Add(ConverterMessage.CreateInfo(module.Range.Start.Line + 1, "Module " + module.Name + " renamed to " + newName));
                module.Name = newName;
            }

            if (document.Lines > 0 && document.GetLine(0).Trim() == "%%%")
            {
                for (int line = 1; line < document.Lines; line++)
                {
                    if (document.GetLine(line).Trim() == "%%%")
                    {
                        document.Delete(new TextRange(0, 0, line + 1, 0));
                        messages.Add(ConverterMessage.CreateInfo(1, "S4 program header removed"));
                        break;
                    }
                }
            }
            return messages;
        }
	}
}
