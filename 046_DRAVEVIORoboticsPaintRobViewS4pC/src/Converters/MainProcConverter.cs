			using DRAVEVIO.Robotics.Paint.Rapid;
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters
{
    /// <summary>
    /// Has no members here.
    /// </summary>
    class MainProcConverter
	{
        /// <summary>
        /// An IRC5 task holds many modules but only one main routine, so the S4 program's main
        /// routine takes the name of the new module file: P10.prg's main becomes m10.
        /// </summary>
        public List<IConverterMessage> Convert(Document document, string newFilePath)
        {
            List<IConverterMessage> messages = new List<IConverterMessage>();
            string newName = Path.GetFileNameWithoutExtension(newFilePath);

            foreach (Module module in document.Modules)
            {
                Routine main = module.GetRoutine("main");
                if (main != null)
                {
                    int line = main.Range.Start.Line + 1;
                    main.Name = newName;
                    messages.Add(ConverterMessage.CreateInfo(line, "Main routine renamed to " + newName));
                    return messages;
                }
            }
            messages.Add(ConverterMessage.CreateWarning(-1, "No main routine found"));
            return messages;
        }
	}
}
