using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2 {
    /// <summary>
    /// Root object for XmlSerializer, so the public list properties and the parameterless
    /// constructor define the XML shape.
    /// </summary>
    public class RobApi2Data {

        /// <summary>
        /// Gets or sets the list of instruction symbols.
        /// </summary>
        private List<InstructionSymbol> _proc = new List<InstructionSymbol>();
        public List<InstructionSymbol> Proc {
            get => _proc;
            set => _proc = value;
        }

        /// <summary>
        /// Gets or sets the list of variable symbols.
        /// </summary>
        private List<VariableSymbol> _variables = new List<VariableSymbol>();
        public List<VariableSymbol> Variables {
            get => _variables;
            set => _variables = value;
        }

        /// <summary>
        /// Gets or sets the list of record symbols.
        /// </summary>
        private List<RecordSymbol> _record = new List<RecordSymbol>();
        public List<RecordSymbol> Record {
            get => _record;
            set => _record = value;
        }

        /// <summary>
        /// Gets or sets the list of type symbols.
        /// </summary>
        private List<TypeSymbol> _types = new List<TypeSymbol>();
        public List<TypeSymbol> Types {
            get => _types;
            set => _types = value;
        }

        /// <summary>
        /// Keeps the given lists by reference, without copying them.
        /// </summary>
        public RobApi2Data(List<InstructionSymbol> procedures, List<RecordSymbol> records, List<TypeSymbol> types, List<VariableSymbol> variables) {
            _proc = procedures;
            _record = records;
            _types = types;
            _variables = variables;
        }

        public RobApi2Data() {
        }

        /// <summary>
        /// Writes to robapi2Data.xml in the current working directory and replaces any existing
        /// file there. If serialization throws, the returned task is faulted with that
        /// exception.
        /// </summary>
        internal Task WriteToTempFile() {
            TaskCompletionSource<Task> tcs = new TaskCompletionSource<Task>();

            Task.Run(() => {
                try {
                using (var stream = File.Create(@"robapi2Data.xml")) {
                    var xmlSerializer = new XmlSerializer(typeof(RobApi2Data));
                    xmlSerializer.Serialize(stream, this);
                }
                tcs.SetResult(null);
                } catch (Exception ex) {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// The caller keeps ownership of the stream; it is read on a pool thread and is not
        /// disposed. An exception during deserialization faults the returned task.
        /// </summary>
        public static Task<RobApi2Data> LoadFromStream(Stream stream) {
            TaskCompletionSource<RobApi2Data> tcs = new TaskCompletionSource<RobApi2Data>();

            Task.Run(() => {
                try {
                RobApi2Data res = null;
                XmlSerializer serializer = new XmlSerializer(typeof(RobApi2Data));
                res = serializer.Deserialize(stream) as RobApi2Data;
                tcs.SetResult(res);
                } catch (Exception ex) {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        public static Task<RobApi2Data> LoadFromFile(string path) {
            TaskCompletionSource<RobApi2Data> tcs = new TaskCompletionSource<RobApi2Data>();

            Task.Run(() => {
                try {
                RobApi2Data res = null;
                // FileMode.Open throws on a missing file. That exception, like a deserialization
                // failure, skips SetResult and faults the task instead.
                using (var stream = File.Open(path, FileMode.Open)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(RobApi2Data));
                    res = serializer.Deserialize(stream) as RobApi2Data;
                }
                tcs.SetResult(res);
                } catch (Exception ex) {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Loads the assembly data asynchronously from the internally available database
        /// File.
        /// </summary>
        /// <returns></returns>
        public static Task<RobApi2Data> LoadDefault() {
            TaskCompletionSource<RobApi2Data> tcs = new TaskCompletionSource<RobApi2Data>();

            Task.Run(() => {
                try {
                RobApi2Data res = null;
                // GetManifestResourceStream returns null for an unknown resource name, so a
                // renamed resource fails here and faults the task.
                using (var stream = GetSymbolsFile()) {
                    XmlSerializer serializer = new XmlSerializer(typeof(RobApi2Data));
                    res = serializer.Deserialize(stream) as RobApi2Data;
                }
                tcs.SetResult(res);
                } catch (Exception ex) {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        public static Task<RobApi2Data> LoadDefaultS4() {
            TaskCompletionSource<RobApi2Data> tcs = new TaskCompletionSource<RobApi2Data>();

            Task.Run(() => {
                try {
                RobApi2Data res = null;
                using (var stream = GetSymbolsFileS4()) {
                    XmlSerializer serializer = new XmlSerializer(typeof(RobApi2Data));
                    res = serializer.Deserialize(stream) as RobApi2Data;
                }
                tcs.SetResult(res);
                } catch (Exception ex) {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        private static Stream GetSymbolsFileS4() {
            var assembly = Assembly.GetExecutingAssembly();
            // The name must match the embedded resource's namespace-qualified path exactly.
            string resourceName = $"Dravevio.Robotics.Parsers.Resources.RapidS4Data.xml";

            return assembly.GetManifestResourceStream(resourceName);
        }

        private static Stream GetSymbolsFile() {
            var assembly = Assembly.GetExecutingAssembly();
            string resourceName = $"Dravevio.Robotics.Parsers.Resources.robapi2Data.xml";

            return assembly.GetManifestResourceStream(resourceName);
        }
    }
}
