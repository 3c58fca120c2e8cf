/*
 * Represents one module of a task, addressed by a Url. Delete and Save pass the module name to the
 * owning task. Attributes queries a new ModuleAdapter on each read. Routine lookups run a
 * RapidSymbolSearcher over this module and wrap each hit in a RapidRoutineInternal.
 */
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using Adapters;
using System.Collections.Generic;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class RapidModuleInternal : RapidSymbolSource
    {
        public RapidModuleInternal(RapidTaskInternal task, Url url) : base(task, url)
        {
        }
        public ModuleAttributes Attributes
        {
            get
            {
                // A new adapter is built on every read, so nothing is cached between reads.
                ModuleAdapter adapter = new ModuleAdapter(Task.Controller, Url);
                // The cast goes through int, so adapter values map onto ModuleAttributes by
                // number.
                return (ModuleAttributes)((int)adapter.GetAttributes());
            }
        }
        public void Delete()
        {
            Task.DeleteModule(this.Name);
        }
        public RapidRoutineInternal GetRoutine(string name)
        {
            RapidSymbolSearcher searcher = new RapidSymbolSearcher(this);
            name = RegularExpression.MatchExact(name);
            List<RapidSymbolData> list = searcher.Search(SymbolTypes.Routine, name);
            // Only the first match is used.
            if (list.Count > 0)
            {
                // The routine's Url joins this module's Url with the symbol's Url at depth 2, the
                // same way CreateRoutine does.
                Url url = DRAVEVIO.Robotics.BlockUrl.AppendBlock(Url, list[0].Url, 2);
                return new RapidRoutineInternal(this, url);
            }
            // The exception gets the name after MatchExact has changed it, not the caller's
            // original string.
            throw new RapidRoutineNotFoundException(name);
        }
        public RapidRoutineInternal[] GetRoutines()
        {
            RapidSymbolSearcher searcher = new RapidSymbolSearcher(this);
            List<RapidSymbolData> list = searcher.Search(SymbolTypes.Routine, string.Empty);
            return CreateRoutines(RapidInternal.CreateSymbolArray(list, Task.Controller.Rapid));
        }
        public void Save(string path, string ext)
        {
            Task.SaveModule(this.Name, path, ext);
        }

        private RapidRoutineInternal[] CreateRoutines(RapidSymbol[] symbols)
        {
            // An empty symbol array gives an empty result.
            RapidRoutineInternal[] routineInternalArray = new RapidRoutineInternal[symbols.Length];
            for (int i = 0; i < symbols.Length; i++)
            {
                routineInternalArray[i] = CreateRoutine(symbols[i]);
            }
            return routineInternalArray;
        }
        private RapidRoutineInternal CreateRoutine(RapidSymbol symbol)
        {
            Url url = DRAVEVIO.Robotics.BlockUrl.AppendBlock(Url, symbol.Url, 2);
            return new RapidRoutineInternal(this, url);
        }
    }
}
