/*
 * Event data that pairs a file name with a count of bytes transferred. Both values are set once by
 * the constructor and can only be read.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
	public class ByteTransferredEventArgs : EventArgs
	{
		#region Fields

		private string m_fileName;
		private long m_byteCount;

		#endregion

		#region Constructor

		/// <summary>
		/// The count comes first and the file name second, the reverse of the property order.
		/// Neither value is checked.
		/// </summary>
		public ByteTransferredEventArgs(string fileName, long value)
		{
			m_byteCount = value;
			m_fileName = fileName;
		}


		#endregion Constructor

		#region Properties

		public long ByteCount
		{
			get { return m_byteCount; }
		}

		public string FileName
		{
			get { return m_fileName; }
		}

		#endregion Properties
	}
}
