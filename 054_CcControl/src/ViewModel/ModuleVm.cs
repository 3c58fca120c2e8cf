/*
 * Wraps a model module for the view layer and holds one CcRoutineVM for each of the module's
 * routines, each built with the current config signals. RefreshRoutines brings the wrapper list
 * back in line after the model's routine list has changed. Text export and routine updates are
 * passed straight through to the model.
 */
using System.Collections.Generic;
using System.Linq;

namespace CcControl.ViewModel
{
    public class ModuleVm
    {
        Model.Module _module;
        List<CcRoutineVM> _routines = new List<CcRoutineVM>();
        /// <summary>
        /// Kept so that routine wrappers created later by RefreshRoutines get the same config as
        /// the earlier ones; null when the one-argument constructor is used.
        /// </summary>
        IEnumerable<ConfigSignalVM> _configSignals;
        public ModuleVm(Model.Module module) : this(module, null)
        {
        }

        public ModuleVm(Model.Module module, IEnumerable<ConfigSignalVM> config)
        {
            _module = module;
            _configSignals = config;
            AddRoutines();
        }

        internal Model.Module Model
        {
            get { return _module; }
        }


        void AddRoutines()
        {
            foreach (Model.CcRoutine routine in _module.Routines)
            {
                _routines.Add(new CcRoutineVM(routine, _configSignals));
            }
        }

        public string Name { get { return _module.Name; } }

        public IEnumerable<CcRoutineVM> Routines { get { return _routines; } }



        /// <summary>
        /// Get the first routine in the module
        /// that has the specified name or null
        /// if no routine with the specified name exists.
        /// </summary>
        /// <param name="name">The name of the routine.</param>
        /// <returns>The first routine in the module
        /// that has the specified name or null
        /// if no routine with the specified name exists.</returns>
        public CcRoutineVM GetRoutine(string name)
        {
            // The name comparison ignores case, so "Main" and "main" match the same routine.
            return _routines
                .Where(x => x.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
        }

        public string ToRw5String()
        {
            return _module.ModelToText();
        }

        internal string ToRw5String(string newModuleName)
        {
            return _module.ModelToText(newModuleName);
        }

        //synchronization

        internal void RefreshRoutines()
        {
            // Matching is by model reference, not by name. New wrappers are appended at the end,
            // so after a refresh the wrapper order can differ from the model order.
            foreach (var item in _module.Routines)
            {
                if (_routines.Where(r => r.Model == item).Count() == 0)
                {
                    _routines.Add(new CcRoutineVM(item, _configSignals));
                }
            }
            // The items to remove are collected with ToList before any removal, so the list is not
            // changed while it is being enumerated.
            var toRemove = _routines
                .Where(r => !_module.Routines.Any(rr => rr == r.Model))
                .ToList();
            toRemove.ForEach(d =>
            {
                _routines.Remove(d);
            });
        }

        /// <summary>
        /// Only the model is changed here; the wrapper list stays as it is until RefreshRoutines is
        /// called.
        /// </summary>
        internal void UpdateRoutine(CcRoutineVM routine, Model.CcRoutine newRoutine)
        {
            _module.UpdateRoutine(routine.Model, newRoutine);
        }

        /// <summary>
        /// The new config is stored for future wrappers and pushed into every existing one.
        /// </summary>
        public void UpdateConfig(IEnumerable<ConfigSignalVM> config)
        {
            _configSignals = config;
            foreach (CcRoutineVM r in Routines)
            {
                r.UpdateConfig(config);
            }
        }
    }
}
