/*
 * Represents one module of a task as a symbol source. Attributes are read through a pooled module
 * adapter, and routines are found by symbol search within the module. Delete and save go to the
 * owning task by module name, and each routine URL appends the found symbol's URL to the module
 * URL.
 */
using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using System.ComponentModel;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidModule : RapidSymbolSource
	{
		private AdapterCache _cache;

		public RapidModule(RapidTask task, Url url)
			: base(task, url)
		{
			_cache = Task.Controller.AdapterCache;
		}

		public ModuleAttributes Attributes
		{
			get
			{
				// The pooled adapter is disposed when the read ends, even if GetAttributes throws.
				using(Adapters.Module module = _cache.ModulePool.GetObject(Url))
				{
					return (ModuleAttributes)module.GetAttributes();
				}
			}
		}
        
		public void Delete()
		{
			Task.DeleteModule(Name);
		}

        public RapidRoutine GetRoutine(string name)
        {
            RapidSymbolSearcher searcher = new RapidSymbolSearcher(this);
            // Exact-match pattern, so a name that is only a prefix of another routine's does not
            // match; the first hit is used, and no hit throws.
            name = (string)RegularExpression.MatchExact(name);
            List<RapidSymbolData> symbols = searcher.Search(SymbolTypes.Routine, name);
            if(symbols.Count > 0)
            {
                Url url = BlockUrl.AppendBlock(Url, symbols[0].Url, 2);
                return new RapidRoutine(this, url); 
            }
            throw new RapidRoutineNotFoundException(name);
        }

		public RapidRoutine[] GetRoutines()
		{
			RapidSymbolSearcher searcher = new RapidSymbolSearcher(this);
			List<RapidSymbolData> symbols = searcher.Search(SymbolTypes.Routine, String.Empty);
			// CreateSymbolArray reverses the search order, so routines come back last-found first.
			return CreateRoutines(Rapid.CreateSymbolArray(symbols, Task.Controller.Rapid));
        }

		public void Save(string path, string ext)
		{
			Task.SaveModule(Name, path, ext);
		}

		private RapidRoutine[] CreateRoutines(RapidSymbol[] symbols)
		{
			RapidRoutine[] routines = new RapidRoutine[symbols.Length];
			for (int n = 0; n < symbols.Length; n++)
				routines[n] = CreateRoutine(symbols[n]);
			return routines;
		}

        private RapidRoutine CreateRoutine(RapidSymbol symbol)
		{
			Url url = BlockUrl.AppendBlock(Url, symbol.Url, 2);
            return new RapidRoutine(this, url);
		}
	}
}
