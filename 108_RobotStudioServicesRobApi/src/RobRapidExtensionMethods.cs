// The RAPID load/save helpers that the controller API's adapters (002) call, over the
// controller-path methods IRobRapid has.
using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    public static class RobRapidExtensionMethods
    {
        /// <summary>
        /// Loads the module file at controller path path into task; the text and code the
        /// controller answered with.
        /// </summary>
        public static Task<Tuple<string, RobHResult>> LoadModuleFileEx(IRobRapid rapid, string task, string path, bool replace)
        {
            return rapid.LoadModuleFromController(task, path, replace ? RobRapidLoadMode.Replace : RobRapidLoadMode.Add);
        }

        public static async Task<RobHResult> LoadProgramEx(IRobRapid rapid, string task, string path, RobRapidLoadMode mode)
        {
            await rapid.LoadProgramFromController(task, path, mode, false).ConfigureAwait(false);
            return 0;
        }

        public static Task LoadS4ProgramEx(IRobRapid rapid, string task, string path)
        {
            return rapid.LoadS4ProgramFromController(task, path);
        }

        public static Task SaveModuleEx(IRobRapid rapid, string task, string module, string path)
        {
            return rapid.SaveModuleToController(task, module, path);
        }

        public static Task SaveProgramEx(IRobRapid rapid, string task, string path)
        {
            return rapid.SaveProgramToController(task, path);
        }

        /// <summary>
        /// The answer to a UI instruction (TPReadFK, UIAlphaEntry, ...). The RobApi library has no
        /// command for it yet.
        /// </summary>
        public static Task WriteUIInstruction(this IRobRapid rapid, string stackUrl, RobUIParams[] parameters)
        {
            throw new NotSupportedException("The RobApi library (108) has no command to answer a UI instruction.");
        }
    }
}
