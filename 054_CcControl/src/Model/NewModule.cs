/*
 * A module with no backing source that starts with one routine named "mainNewModule" and writes
 * itself as a MODULE/ENDMODULE text block with CRLF line endings.
 */
namespace CcControl.Model
{
    public class NewModule : Module
    {
        public NewModule()
            : base(null)
        {
            _routines.Add(new CcRoutine("mainNewModule", this));
        }

        public override string Name
        {
            get { return "NewModule"; }
        }

        internal override string ModelToText()
        {
            string routines = RoutinesToText();
            return string.Format(
                "MODULE {0}\r\n\t{1}\r\nENDMODULE\r\n", Name, routines);
        }

        /// <summary>
        /// Uses the given name both in the MODULE header and as the argument to RoutineToText, so
        /// the exported text carries the new name and not "NewModule".
        /// </summary>
        internal override string ModelToText(string newModuleName)
        {
            string routines = RoutineToText(newModuleName);
            return string.Format(
                "MODULE {0}\r\n\t{1}\r\nENDMODULE\r\n", newModuleName, routines);

        }
    }
}
