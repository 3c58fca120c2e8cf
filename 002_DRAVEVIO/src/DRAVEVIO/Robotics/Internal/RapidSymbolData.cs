namespace DRAVEVIO.Robotics.Internal
{
	using System;
	using DRAVEVIO.Robotics;
	using DRAVEVIO.Robotics.Controllers.RapidDomain;

	/// <summary>
	/// A data class representing a single symbol in the RAPID domain.
	/// </summary>
	public struct RapidSymbolData
	{
		/// <summary>
		/// The name of the symbol.
		/// </summary>
		public string Name;
		/// <summary>
		/// The symbol type.
		/// </summary>
		public SymbolTypes Type;
		/// <summary>
		/// The type domain Url.
		/// </summary>
		public BlockUrl TypeUrl;
		/// <summary>
		/// The Url of the symbol itself.
		/// </summary>
		public Url Url;
		/// <summary>
		/// The dimension of this symbol. Note that this is an
		/// array type, not the matrix type definition in RAPID.
		/// </summary>
		public int[] Dim;
		/// <summary>
		/// The Url to the aliased symbol if this is a VAR
		/// symbol (with the alias flag set)
		/// </summary>
		public BlockUrl AliasedTypeUrl;
		/// <summary>
		/// Flags specific to this symbol's type.
		/// </summary>
		public SymbolProperties SymbolProperties;
	}
}
