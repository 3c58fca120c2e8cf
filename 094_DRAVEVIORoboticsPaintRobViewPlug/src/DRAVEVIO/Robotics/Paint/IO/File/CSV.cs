using System;
using System.IO;
using System.Collections;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.IO.File {
	/// <summary>Comma separated value array.</summary>
	/// <remarks>Supported separators are ',' and ';'.</remarks>
	public class CSV {
		/// <summary>Internal array of CSV values.</summary>
		ArrayList		m_lstLines;
		/// <summary>Number of columns.</summary>
		protected int	m_nColumns;

		/// <summary>Read access for lines.</summary>
		internal ArrayList		Lines	{ get { return m_lstLines; } }

		/// <summary>Number of columns.</summary>
		public int		ColumnCount	{ get { return m_nColumns; } }
		/// <summary>Number of rows.</summary>
		public int		RowCount	{ get { return m_lstLines.Count; } }
		
		/// <summary>Get a row as string array.</summary>
		public string[]		Row( int row ) {
			// A negative row selects the last row. With no rows it stays negative, and the range
			// check below returns null.
			if( row < 0 ) {
				row = m_lstLines.Count - 1;
			}
			if( row >= m_lstLines.Count || row < 0 ) {
				return null;
			}
			string[]	arrLine	= (string[]) m_lstLines[ row ];
			// The row is returned as a copy, so changing the array does not change the stored
			// values.
			return (string[]) (arrLine.Clone());
		}

		/// <summary>Create a new CSV file.</summary>
		/// <remarks>Note: Empty rows or rows with less columns are not allowed. The result might be unexpected.</remarks>
		public CSV() {
			m_nColumns	= 0;
			m_lstLines	= new ArrayList();
		}

		/// <summary>Create a new CSV file by cloning an other CSV file.</summary>
		/// <param name="otherCsv">CSV file to be cloned.</param>
		/// <remarks>Note: Empty rows or rows with less columns are not allowed. The result might be unexpected.</remarks>
		public CSV( CSV otherCsv ) {
			m_lstLines = new ArrayList();
			m_nColumns = otherCsv.m_nColumns;
			foreach( string[] arrLine in otherCsv.m_lstLines ) {
				// Each row array is cloned so the two tables can be edited independently. The
				// strings themselves are shared, which is harmless because strings are immutable.
				m_lstLines.Add( arrLine.Clone() );
			}
		}

		/// <summary>Create a new CSV with given size.</summary>
		/// <param name="columns">Number of columns.</param>
		/// <param name="rows">Number of rows.</param>
		/// <param name="value">Value to fill in.</param>
		public CSV( int columns, int rows, string value ) {
			m_lstLines	= new ArrayList();
			string[]	arrLine	= new string[ columns ];
			for( int c=0; c<columns; c++ ) {
				arrLine[ c ]	= value;
			}
			for( int r=0; r<rows; r++ ) {
				// Every row gets its own clone of the template. Otherwise setting one cell would
				// change that column in all rows.
				m_lstLines.Add( arrLine.Clone() );
			}
			m_nColumns	= columns;
		}

		/// <summary>Load a CSV file to the local collection.</summary>
		/// <param name="stream">Stream as returned from File::Read.</param>
		/// <returns>true if loading was successful.</returns>
		public bool Load( Stream stream ) {
			Clear();
			try {
				StreamReader		reader	= new StreamReader( (Stream) stream );
				while( !reader.EndOfStream ) {
					string		strLine	= reader.ReadLine();
					// Empty lines are skipped and do not count as rows.
					if( strLine.Length > 0 ) {
						// Both separators split a line, so "1;2,3" gives three columns. There is
						// no quoting, so a separator inside a value always starts a new column.
						string[]	arrLine	= strLine.Split( new Char[] {',',';'} );
						// The first non-empty line fixes the column count. A later line with a
						// different count stops loading and returns false, keeping the rows read
						// so far.
						if( m_nColumns == 0 ) {
							m_nColumns	= arrLine.Length;
						}
						else if( m_nColumns != arrLine.Length ) {
							reader.Close();
							return false;
						}
						m_lstLines.Add( arrLine );
					}
				}
				reader.Close();
				return true;
			}
			catch {
				stream.Close();
				return false;
			}
		}

		/// <summary>Save to file.</summary>
		/// <param name="stream">Stream as returned from File.Write.</param>
		/// <returns>true if successfully saved.</returns>
		public bool Save( Stream stream ) {
			try {
				// The stream is truncated first, so saving a shorter table leaves no old bytes at
				// the end.
				stream.SetLength( 0 );
				StreamWriter	writer	= new StreamWriter( stream );
				foreach( string[] arrLine in m_lstLines ) {
					bool	bFirst	= true;
					foreach( string strValue in arrLine ) {
						if( ! bFirst ) {
							// Save always writes ',' whichever separator was read.
							writer.Write( ',' );
						}
						else {
							bFirst	= false;
						}
						writer.Write( strValue );
					}
					writer.WriteLine();
				}
				writer.Flush();
				writer.Close();
				return true;
			}
			catch( Exception e ) {
				stream.Close();
				DRAVEVIO.Robotics.Paint.Logging.Log.Exception( e );
				return false;
			}
		}

		/// <summary>Clear internal collection.</summary>
		public void Clear() {
			m_nColumns	= 0;
			m_lstLines.Clear();
		}

		/// <summary>Retrieve a value from the collection.</summary>
		/// <param name="column">Column.</param>
		/// <param name="row">Row.</param>
		/// <returns>Value.</returns>
		public string Get( int column, int row ) {
			// A negative row or column selects the last one. An index still out of range gives ""
			// rather than an exception.
			if( row < 0 ) {
				row = m_lstLines.Count - 1;
			}
			if( row >= m_lstLines.Count || row < 0 ) {
				return "";
			}
			string[]	arrLine	= (string[]) m_lstLines[ row ];
			if( column < 0 ) {
				column = arrLine.Length - 1;
			}
			if( column >= arrLine.Length || column < 0 ) {
				return "";
			}
			return (string) arrLine.GetValue( column );
		}

		/// <summary>Put a value into the collection.</summary>
		/// <param name="column">Column.</param>
		/// <param name="row">Row.</param>
		/// <param name="value">Value.</param>
		/// <returns>true if succedded.</returns>
		public bool Set( int column, int row, string value ) {
			if( row < 0 ) {
				row = m_lstLines.Count - 1;
			}
			if( row >= m_lstLines.Count || row < 0 ) {
				return false;
			}
			string[]	arrLine	= (string[]) m_lstLines[ row ];
			if( column < 0 ) {
				column = arrLine.Length - 1;
			}
			if( column >= arrLine.Length || column < 0 ) {
				return false;
			}
			// A null value is stored as "". Commas become dots, so "1,5" is stored as "1.5" and
			// does not add a column when reloaded.
			value = ( value == null ) ? "" : value.Replace( ',', '.' ); 
			arrLine.SetValue(value, column );
			return true;
		}

		/// <summary>Add a row to the collection.</summary>
		/// <param name="columns">Number of columns.</param>
		/// <returns>Index to new row.</returns>
		public int AddRow( int columns ) {
			// The column count is replaced by the given columns even when existing rows have
			// another length.
			m_nColumns	= columns;
			m_lstLines.Add( new string[ m_nColumns ] );
			return m_lstLines.Count;
		}

		/// <summary>Remove a row from collection.</summary>
		/// <param name="index">Index of row.</param>
		/// <returns>true if successfully removed.</returns>
		public bool RemoveRow( int index ) {
			bool	bRet	= false;
			try {
				// An out-of-range index throws here; it is caught and reported as false.
				m_lstLines.RemoveAt( index );
				bRet		= true;
			}
			catch(Exception) {
				// silent error
			}
			return bRet;
		}

		/// <summary>Returns a value indicating whether this CSV instance is equal to a specified CSV object.</summary>
		public bool Equals(CSV other) {
			// other must not be null. Cells are compared with culture-sensitive CompareTo rather
			// than ordinal equality.
			if (ColumnCount != other.ColumnCount || RowCount != other.RowCount) {
				return false;
			}
			bool equal = true;
			for (int rIndex = 0; equal && rIndex < other.RowCount; rIndex++) {
				string[] rowThis = (string[])Lines[rIndex];
				string[] rowOther = (string[])other.Lines[rIndex];
				for (int cIndex = 0; equal && cIndex < rowThis.Length; cIndex++) {
					equal = string.Compare(rowThis[cIndex], rowOther[cIndex]) == 0;
				}
			}
			return equal;
		}
	}
}
