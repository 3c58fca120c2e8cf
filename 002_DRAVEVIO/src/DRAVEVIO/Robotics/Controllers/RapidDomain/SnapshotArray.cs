using System.Collections;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// The snapshot class is used for array data that have been obtained at a specific 
	/// moment in time, i.e from a memory dump. The constructor is only available within
	/// the parent namespace and cannot be created externally.
	/// </summary>
	internal class SnapshotArray : RapidArray
	{
		/// <summary>
		/// Filled lazily on first access from the snapshot string; stays null until then, and is
		/// always stored as three dimensions whatever the rank.
		/// </summary>
		private IRapidData[, ,] _data;
		private InsertDelegate[] _insert;

		#region Constructors

		/// <summary>
		/// Creates a new array from a specified RapidData instance.
		/// </summary>
		/// <param name="data">The array structure as a RapidData instance.</param>
		public SnapshotArray(RapidData data) : base( data )
		{
			// Ordered by rank: index 0 handles rank 1, index 1 rank 2, index 2 rank 3. UpdateData
			// picks the entry with Rank - 1, so this order must not change.
			_insert = new InsertDelegate[] { 
				new InsertDelegate( InsertX ),
				new InsertDelegate( InsertXY ),
				new InsertDelegate( InsertXYZ ) };
		}

		#endregion

		#region Public

		/// <summary>
		/// Indexes the values of the RapidData instances contained by this array.
		/// </summary>
		public override IRapidData this[ int z, int y, int x ]
		{
			get
			{
				// Parses the snapshot on first use, so the indexer only touches memory after that.
				UpdateData();
				return this._data[ z, y, x ];
			}
			set
			{
				// The write changes only the local snapshot copy; nothing here sends it back to
				// the controller.
				UpdateData();
				this._data[ z, y, x ] = value;
			}
		}

		///	<summary>
		///	Returns an enumerator for the dimension.
		///	</summary>
		///	<returns>Enumerator for the dimension.</returns>
		public override IEnumerator GetEnumerator()
		{
			// Enumerates the padded 3D array, so a rank-1 array of length 5 yields 5 items in
			// [0,0,i] order.
			UpdateData();
			return this._data.GetEnumerator();
		}

		/// <summary>
		/// Returns a string representation of the contained data.
		/// </summary>
		/// <returns>A string representation of the contained data.</returns>
		public override string ToString()
		{
			// Ensures the snapshot is parsed before the base formats it.
			UpdateData();
			return base.ToString();
		}

		#endregion

		#region Private

		private void CreateDataPlaceholder( int z, int y, int x )
		{
			this._data = new IRapidData[ z, y, x ];
		}

		/// <summary>
		/// Rank 1 is stored as a 1 x 1 x n block, so callers index it as [0, 0, i].
		/// </summary>
		private void InsertX( DataNode value )
		{
			int z = 1, y = 1;
			// Assumes the parsed node has at least GetLength(0) children; fewer throws while
			// indexing Children.
			int x = GetLength( 0 );

			CreateDataPlaceholder( z, y, x );

			for ( int i = 0; i < x; i++ )
			{
				IRapidData temp = Rapid.DataFactory.Create( Symbol, value.Children[ i ] );
				Insert( temp, 0, 0, i );
			}
		}

		/// <summary>
		/// Rank 2 is stored as 1 x rows x columns; dimension 0 of the source becomes y and
		/// dimension 1 becomes x.
		/// </summary>
		private void InsertXY( DataNode value )
		{
			int z = 1;
			int y = GetLength( 0 );
			int x = GetLength( 1 );
			
			CreateDataPlaceholder( z, y, x );
			
			for ( int i = 0; i < y; i++ )
			{
				for ( int j = 0; j < x; j++ )
				{
					IRapidData temp = Rapid.DataFactory.Create( Symbol, value.Children[ i ].Children[ j ] );
					Insert( temp, 0, i, j );
				}
			}
		}

		/// <summary>
		/// Rank 3 maps directly: source dimensions 0, 1 and 2 become z, y and x.
		/// </summary>
		private void InsertXYZ( DataNode value )
		{
			int z = GetLength( 0 );
			int y = GetLength( 1 );
			int x = GetLength( 2 );
			
			CreateDataPlaceholder( z, y, x );
			
			for ( int i = 0; i < z; i++ )
			{
				for ( int j = 0; j < y; j++ )
				{
					for ( int k = 0; k < x; k++ )
					{
						IRapidData temp = Rapid.DataFactory.Create( Symbol, value.Children[ i ].Children[ j ].Children[ k ] );
						Insert( temp, i, j, k );
					}
				}
			}
		}

		private void Insert( IRapidData data, int z, int y, int x )
		{
			this._data[ z, y, x ] = data;
		}

		private void UpdateData()
		{			
			// Only ranks 1 to 3 are parsed; any other rank leaves _data null, and the indexer and
			// enumerator then throw.
			if ( ( this._data == null ) && ( Rank >= 1 ) && ( Rank <= 3 ) )
			{
				// Data is parsed from the string value captured in the snapshot, not read again
				// from the controller.
				DataParser dp = new DataParser( this.Data.StringValue );
				_insert[ Rank - 1 ]( dp.Parse() );
			}
		}

		#endregion
	}
}
