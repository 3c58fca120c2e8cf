/*
 * Binds a search algorithm to one symbol source and runs searches through it; the name-based
 * algorithm is the default.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidSymbolSearcher
	{
		private RapidSymbolSearchAlgorithm _alg;
		private IRapidSymbolSource _source;

		public RapidSymbolSearcher(IRapidSymbolSource source)
			: this(new RapidSymbolNameSearchAlgorithm(), source)
		{
		}

        public RapidSymbolSearcher(RapidSymbolSearchAlgorithm alg, IRapidSymbolSource source)
		{
			_alg = alg;
			_source = source;
			// Overwrites the algorithm's Url with the source's block URL, so an algorithm instance
			// shared by several searchers is scoped by the last one built.
			_alg.Url = _source.BlockUrl;
		}

		public List<RapidSymbolData> SearchRoutines(IRapidSymbolSource source, string expression)
		{
			return Search(SymbolTypes.Routine, expression);
		}

		public List<RapidSymbolData> Search(SymbolTypes types, string expression)
		{
			return _alg.Search(types, _source, expression);
		}
	}
}
