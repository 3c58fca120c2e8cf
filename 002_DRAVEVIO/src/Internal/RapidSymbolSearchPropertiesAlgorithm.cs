/*
 * Search strategy driven by stored search properties and a data type name, both passed to the
 * source task's adapter.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidSymbolSearchPropertiesAlgorithm : RapidSymbolSearchAlgorithm
	{
		private RapidSymbolSearchProperties _props;
		private string _dataType;

        public RapidSymbolSearchPropertiesAlgorithm(RapidSymbolSearchProperties props, string dataType)
		{
			_props = props;
			_dataType = dataType;
		}

		public override List<RapidSymbolData> Search(SymbolTypes types, IRapidSymbolSource source, string expression)
		{
			Adapters.TaskAdapter adapter = source.Task.Adapter;
			// The scope is the block URL the searcher assigns to Url; the stored properties and
			// data type shape what matches.
			return adapter.SearchForSymbols(_props, Url, expression, _dataType);
		}
	}
}
