/*
 * Wraps the RW5 and RW6 parsers and the model and view-model types behind one set of calls. Text
 * read from disk or from the editor goes to a parser. Any reported errors are collected into a
 * ParserException message, and a clean parse result becomes a CcRoutine or Module. Going the other
 * way, routines and modules are turned back into text and written to a file. Routine and signal
 * edits change the view model and then refresh it, and config signals are converted to and from
 * XML as a List of ConfigSignalVM.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using CcControl.Model;
using CcControl.ViewModel;
using Parsers;
using Parsers.Irc5Cc;
using Parsers.Irc5Cc.Ast;
using Module = CcControl.Model.Module;

namespace CcControl
{
    /// <summary>
    /// Chooses the routine parser and text format: RW6 goes to Parsers.Rw6CC, and any other value
    /// goes to the RW5 parser.
    /// </summary>
    public enum ccSequenceType
    {
        RW5,
        RW6
    }

    public class Facade
    {
        /// <summary>
        /// Reads the whole file and always parses it as RW6.
        /// </summary>
        public CcRoutine ParseFile(string fileFullPath)
        {
            var ccSeq = System.IO.File.ReadAllText(fileFullPath);
            return ParseRoutineText(ccSeq, ccSequenceType.RW6);
        }

        public Module ParseModuleFile(string fileFullPath)
        {
            var ccSeq = System.IO.File.ReadAllText(fileFullPath);
            return ParseModuleText(ccSeq);            
        }

        /// <summary>
        /// Parse errors are joined into one message that starts with "Error in File: ". A
        /// Parsers.ParserException thrown while parsing is wrapped in a ParserException.
        /// </summary>
        public Module ParseModuleText(string ccSeq)
        {
            try
            {
                var parser = new Parser();
                var parseModel = parser.ParseModule(ccSeq);
                if (parseModel.HasErrors())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("Error in File: ");
                    sb.Append(parseModel.GetErrorText());
                    throw new ParserException(sb.ToString());
                }
                return new Module(parseModel);
            }
            catch (Parsers.ParserException ex)
            {
                throw new ParserException(ex);
            }
        }

        public CcRoutine ParseRoutineText(string ccSeq, ccSequenceType type)
        {
            if (type == ccSequenceType.RW6)
            {
                return ParseRw6(ccSeq);
            }
            return ParseRw5(ccSeq);
        }

        private CcRoutine ParseRw5(string ccSeq)
        {
            var parser = new Parser();
            var parseModel = parser.ParseRoutine(ccSeq);
            if (parseModel.HasErrors())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Error in File: ");
                sb.Append(parseModel.GetErrorText());
                throw new ParserException(sb.ToString());
            }
            // Text holding two or more routines fails here, while an empty routine list is still
            // passed on to CreateModelRw5.
            if (parseModel.Routines.Count() > 1)
            {
                throw new ParserException("Proc has been added, not supported");
            }
            return CcRoutine.CreateModelRw5(parseModel.Routines);
        }

        private CcRoutine ParseRw6(string ccSeq)
        {
            var parser = new Parsers.Rw6CC.Parser();
            var parseModel = parser.ParseRoutine(ccSeq);
            if (parseModel.HasErrors())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Error in File: ");
                sb.Append(parseModel.GetErrorText());
                throw new ParserException(sb.ToString());
            }
            return new CcRoutine(parseModel);
        }

        public string ModelToText(CcRoutine ccRoutine, ccSequenceType ccSequenceType)
        {
            return ccRoutine.ToSequenceString(ccSequenceType);
        }

        public string ModelToText(Module module)
        {
            return module.ModelToText();
        }


        /// <summary>
        /// Only builds the RW5 text under the new module name, and nothing is written to disk.
        /// </summary>
        public string SaveModuleAs(CcControl.ViewModel.ModuleVm modulevm, string newModuleName)
        {
            return modulevm.ToRw5String(newModuleName);
        }

        /// <summary>
        /// Modules are saved as RW5 text, while routines below are saved as RW6.
        /// </summary>
        internal void SaveModule(CcControl.ViewModel.ModuleVm _moduleVm, string fileName)
        {
            string text = _moduleVm.ToRw5String();
            WriteToFile(fileName, text);
        }

        internal void SaveRoutine(CcRoutineVM _currentRoutine, string fileName)
        {
            string text = _currentRoutine.ToRw6String();
            WriteToFile(fileName, text);
        }

        private static void WriteToFile(string fileName, string text)
        {
            // File.Create overwrites an existing file, and disposing the writer flushes the text
            // and closes the stream.
            using (var sw = new System.IO.StreamWriter(System.IO.File.Create(fileName)))
            {
                sw.Write(text);
            }
        }

        /// <summary>
        /// Checks happen in three steps. Blank text gives one message at location 0,0,0. Otherwise
        /// the parser's error list is returned as soon as it is not empty. Only after that does a
        /// full ParseRoutine run, and an exception it throws becomes the single message. An empty
        /// result means the text parsed.
        /// </summary>
        public IEnumerable<ParserMessage> ParseForErrors(string text)
        {
            var problems = new List<ParserMessage>();
            if (string.IsNullOrWhiteSpace(text))
            {
                problems.Add(new ParserMessage("Proc, endproc is missing", new Parsers.Location(0, 0, 0)));
                return problems;
            }
            var parser = new Parser();
            var errors = parser.ParseForErrors(text);
            if (errors.Count() > 0)
                return errors;
            try
            {
                // The model is thrown away, because this call runs only so that a thrown exception
                // can be reported.
                var model = parser.ParseRoutine(text);
            }
            catch (Parsers.ParserException ex)
            {
                problems.Add(new ParserMessage(ex.Message, ex.Location));
            }
            return problems;
        }

        public CcControl.ViewModel.ModuleVm GetNewModule()
        {
            return new CcControl.ViewModel.ModuleVm(new CcControl.Model.NewModule());

        }
        /// <summary>
        /// The routine is created against the module's model and added to it, and then the view
        /// model is refreshed so that Routines shows it.
        /// </summary>
        public CcControl.Model.CcRoutine AddNewRoutine(CcControl.ViewModel.ModuleVm moduleVm, string name)
        {
            var newRoutine = new CcRoutine(name, moduleVm.Model);
            moduleVm.Model.AddRoutine(newRoutine);
            moduleVm.RefreshRoutines();
            return newRoutine;
        }
        public bool DeleteRoutine(CcControl.ViewModel.ModuleVm moduleVm, string routineName)
        {
            // Names match without regard to case, and only the first match is deleted.
            var routineToRemove = moduleVm.Routines.Where(r => r.Name.Equals(routineName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (routineToRemove != null)
            {
                var delOk = moduleVm.Model.DeleteRoutine(routineToRemove.Model);
                // The refresh happens even when the model reports that the delete failed.
                moduleVm.RefreshRoutines();
                return delOk;
                
            }
            return false;
        }
        public string ConfigSignalToXml(IEnumerable<ConfigSignalVM> configSignals)
        {
            // The serializer is built for List<ConfigSignalVM>, so the sequence is turned into a
            // list before it is serialized.
            XmlSerializer xmls = new XmlSerializer(typeof(List<ConfigSignalVM>));
            using (StringWriter textWriter = new StringWriter())
            {
                xmls.Serialize(textWriter, configSignals.ToList());
                return textWriter.ToString();
            }
        }

        public IEnumerable<ConfigSignalVM> XmlToConfigSignal(string configXml)
        {
            XmlSerializer xmls = new XmlSerializer(typeof(List<ConfigSignalVM>));
            System.IO.StringReader reader = new System.IO.StringReader(configXml);
            return xmls.Deserialize(reader) as List<ConfigSignalVM>;
        }

        /// <summary>
        /// A name that already exists, ignoring case, is skipped without notice. Otherwise a new
        /// Signal model is made under the routine and wrapped in a SignalVM. It is given the config
        /// values, and only then is it added to the routine.
        /// </summary>
        public void AddNewSignal(ConfigSignalVM configSig, CcRoutineVM CcRoutine)
        {
            if (CcRoutine.Signals.Any(x => x.Name.Equals(configSig.Name, StringComparison.OrdinalIgnoreCase)))
                return; //Allready exists...

            var signalModel = new Signal(configSig.Name, CcRoutine.Model);
            var signalVm = new SignalVM(signalModel, CcRoutine);
            configSig.UpdateSignalVm(signalVm);            
            CcRoutine.AddSignal(signalVm);
        }

        public void DeleteSignalConfig(SignalVM sig, CcRoutineVM ccRoutine)
        {
            // A signal with no segments is removed from the routine. A signal still used by
            // segments stays and loses only its configuration.
            if (sig.Segments.Count == 0)
            {                
                ccRoutine.RemoveSignal(sig);
                return;
            }
            sig.ClearSignalConfig();
        }


        public ModuleVm GetNewModule(IEnumerable<CcControl.ViewModel.ConfigSignalVM> _defaultConfig)
        {
            return new ModuleVm(new CcControl.Model.NewModule(), _defaultConfig);

        }

        /// <summary>
        /// Text with any ParseForErrors message becomes an ErrorRoutine that holds the raw text
        /// under the routine's current name, so the edit still replaces the routine. Clean text is
        /// parsed again as RW5.
        /// </summary>
        public void UpdateRoutine(ModuleVm modulevm, CcRoutineVM routine, string newRoutineText)
        {
            CcRoutine ccroutine = null;
            if (ParseForErrors(newRoutineText).Count() > 0)
            {
                ccroutine = new ErrorRoutine(routine.Name, newRoutineText);
            }
            else
            {
                ccroutine = this.ParseRw5(newRoutineText);
            }
            modulevm.UpdateRoutine(routine, ccroutine);           
        }
    }
}
