/*
 * Default search strategy: hands the requested symbol types and expression to the source task's
 * adapter, scoped to this algorithm's Url.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidSymbolNameSearchAlgorithm : RapidSymbolSearchAlgorithm
	{
		public RapidSymbolNameSearchAlgorithm()
		{
		}

		public override List<RapidSymbolData> Search(SymbolTypes types, IRapidSymbolSource source, string expression)
		{
			Adapters.TaskAdapter adapter = source.Task.Adapter;
			// Url is the block URL set by RapidSymbolSearcher's constructor, not the source's own
			// URL.
			return adapter.SearchForSymbols(types, Url, expression);
		}
	}
}
