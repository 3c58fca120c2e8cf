/*
 * Abstract strategy for symbol searches; being URL-bound, each instance carries the scope URL a
 * search runs in.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Collections.Generic;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class RapidSymbolSearchAlgorithm : UrlBoundObject
	{
		public abstract List<RapidSymbolData> Search(SymbolTypes types, IRapidSymbolSource source, string expression);        
	}
}
