/*
 * Wraps a module from the Irc5Cc syntax tree, building one CcRoutine per parsed routine. Those
 * routines are kept in an ordered list that can be searched by name or index, added to, deleted
 * from or replaced in place. Text is regenerated by rendering each routine in RW5 form, indenting
 * the joined result and filling it, together with a module name, into the template held in the
 * parsed module's ModuleText. Writing the module under a new name also renames its first routine
 * whose name starts with main.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Parsers.Irc5Cc.Ast;

namespace CcControl.Model
{
    public class Module
    {
        private Parsers.Irc5Cc.Ast.Module _astModule;


        protected List<CcRoutine> _routines = new List<CcRoutine>();

        public Module(Parsers.Irc5Cc.Ast.Module astModule)
        {
            _astModule = astModule;

            // A null parsed module yields an empty routine list.
            if (_astModule != null)
            {
                foreach (Routine current in _astModule.Routines)
                {
                    _routines.Add(new CcRoutine(current, this));
                }
            }
        }

        public virtual string Name
        {
            get { return _astModule.ModuleName; }
        }

        public IEnumerable<CcRoutine> Routines
        {
            get { return _routines; }
        }

        public CcRoutine GetRoutine(string routineName)
        {
            return 
                _routines
                .Where(c => c.Name.Equals(routineName, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault(); 
        }

        public CcRoutine GetRoutineByIndex(int index)
        {
            return _routines[index];
        }

        internal void AddRoutine(CcRoutine ccroutine)
        {
            _routines.Add(ccroutine);
        }

        internal virtual string ModelToText()
        {
            string r = RoutinesToText();

            // The template receives the routine text as {0} and the module name as {1}.
            return string.Format(_astModule.ModuleText, r, Name);
        }

        internal virtual  string ModelToText(string newModuleName)
        {
            string r = RoutineToText(newModuleName);

            return string.Format(_astModule.ModuleText, r, newModuleName);
        }

        protected string RoutinesToText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (CcRoutine r in Routines)
            {
                sb.Append(r.ToSequenceString(ccSequenceType.RW5));
            }

            {
                string ret = sb.ToString();
                // Each line break gains a tab so routine lines sit one level inside the module
                // body; Trim then drops whitespace at both ends of the whole block.
                ret = ret.Replace("\r\n", "\r\n\t").Trim();
                return ret;
            }
        }

        protected string RoutineToText(string newModuleName)
        {
            var mainRoutines =
                Routines
                .Where(r => r.Name.StartsWith("main", StringComparison.OrdinalIgnoreCase));

            if (mainRoutines.Count() > 0)
            {
                // Only the first match is renamed, and it is the routine's own Name that is set;
                // e.g. newModuleName "Paint" turns "main" or "mainOld" into "mainPaint".
                mainRoutines.FirstOrDefault().Name = "main" + newModuleName;
            }

            return RoutinesToText();
        }

        internal bool DeleteRoutine(CcRoutine ccRoutine)
        {
            return _routines.Contains(ccRoutine) && _routines.Remove(ccRoutine);
        }

        internal void UpdateRoutine(CcRoutine ccRoutine, CcRoutine newRoutine)
        {
            int index = _routines.IndexOf(ccRoutine);

            // The replacement takes the old position; a routine not in the list leaves it
            // unchanged.
            if(index > -1)
            {
                _routines.Remove(ccRoutine);
                _routines.Insert(index, newRoutine);
            }
        }
    }
}
