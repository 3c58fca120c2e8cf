/*
 * Growable byte buffer that accumulates appended bytes, searches for a byte signature, drops data
 * before or inside it, and hands back copies or a Windows-1252 text view. m_Memory holds the
 * capacity and m_Index the count of valid bytes; anything past m_Index is ignored by reads. Growth
 * allocates a new array whose size is a multiple of the initial size and copies the old contents
 * across. Most operations take m_Lock, which guards both fields together.
 */
using System;
using System.Text;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.Collections
{
    public class MemoryBuilder
    {
        /// <summary>
        /// Growth unit for every capacity the buffer takes; it must be positive, since growth
        /// divides by it.
        /// </summary>
        private int m_InitialSize;
        private volatile byte[] m_Memory;
        private volatile int m_Index;
        private readonly object m_Lock = new object();

        public MemoryBuilder(int initialSize)
        {
            m_InitialSize = initialSize;
            m_Memory = new byte[initialSize];
            m_Index = 0;
        }

        public void Append(byte[] bytes)
        {
            // The lock is taken on a dedicated object that is never replaced, so growth of the
            // array does not let callers bypass each other.
            lock (m_Lock)
            {
                if (m_Index + bytes.Length > m_Memory.Length)
                {
                    Log.Msg(Log.Severity.Debug, GetType().ToString() + "::Append(...): Expanding memory due to lack of space");
                    byte[] memoryOld = m_Memory;
                    // The needed total is rounded up to the next multiple of the initial size, and
                    // a whole extra unit is added when it divides evenly. With initial 16, 10
                    // bytes held and 8 appended, 18 > 16 gives (18/16+1)*16 = 32.
                    m_Memory = new byte[((m_Index + bytes.Length) / m_InitialSize + 1) * m_InitialSize];
                    // The copy runs before the append loop, so existing bytes keep their positions
                    // in the new array.
                    Copy(memoryOld, 0, m_Memory, 0, memoryOld.Length);
                }

                for (int i = 0; i < bytes.Length; i++)
                    m_Memory[m_Index++] = bytes[i];
            }
        }

        public void Append(byte[] bytes, int length)
        {
            // Only the first length bytes are taken, capped at the array size, so a length larger
            // than bytes copies the whole array.
            int count = Math.Min(bytes.Length, length);
            lock (m_Lock)
            {
                if (m_Index + count > m_Memory.Length)
                {
                    Log.Msg(Log.Severity.Debug, GetType().ToString() + "::Append'2(...): Expanding memory due to lack of space" +
                                                 "\r\nm_Index=" + m_Index.ToString() +
                                                 "\r\ncount=" + count.ToString() +
                                                 "\r\nm_Memory.Length=" + m_Memory.Length.ToString());


                    byte[] memoryOld = m_Memory;

                    // This overload adds whole units to the old capacity instead of rounding the
                    // total. With capacity 32, count 20 and initial 16, the new size is 32 +
                    // (20/16+1)*16 = 64.
                    m_Memory = new byte[memoryOld.Length + (count / m_InitialSize + 1) * m_InitialSize];

                    Log.Msg(Log.Severity.Debug, GetType().ToString() + "::Append'2(...): New size" +
                                                 "\r\nm_InitialSize=" + m_InitialSize.ToString() +
                                                 "\r\ncount=" + count.ToString() +
                                                 "\r\nmemoryOld.Length=" + memoryOld.Length.ToString() +
                                                 "\r\nm_Memory.Length=" + m_Memory.Length.ToString());


                    Copy(memoryOld, 0, m_Memory, 0, memoryOld.Length);
                }

                for (int i = 0; i < count; i++)
                    m_Memory[m_Index++] = bytes[i];
            }
        }

        public byte[] Get(int index, int count)
        {
            // Returns at most count bytes starting at index, clipped to the valid data, so a start
            // at or past the end yields an empty array. With 10 bytes held, Get(8, 5) gives
            // lastIndex 10 and 2 bytes.
            int lastIndex = Math.Min(m_Index, index + count);
            int length = Math.Max(0, lastIndex - index);
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++)
                result[i] = m_Memory[index + i];
            return result;
        }

        public void Append(byte value)
        {
            lock (m_Lock)
            {
                if (m_Index + 1 > m_Memory.Length)
                {
                    byte[] memoryOld = m_Memory;
                    // A single byte grows the capacity by exactly one unit of the initial size.
                    m_Memory = new byte[m_Memory.Length + m_InitialSize];
                    Copy(memoryOld, 0, m_Memory, 0, memoryOld.Length);
                }

                m_Memory[m_Index++] = value;
            }
        }

        /// <summary>
        /// Moves the end marker only; the bytes beyond it stay in the array.
        /// </summary>
        public void Trunc(int index)
        {
            m_Index = index;
        }

        /// <summary>
        /// Finds the first occurrence of signature and shifts it, with everything after it, to the
        /// front, discarding the bytes before it. For example, "xxSIGyy" becomes "SIGyy". Nothing
        /// changes if the signature is absent or already at index 0.
        /// </summary>
        public void TruncBeforeSignature(byte[] signature)
        {
            lock (m_Lock)
            {
                // The bound m_Index - signature.Length + 1 keeps i + j inside the valid data. A
                // signature longer than the content makes the loop run zero times.
                for (int i = 0; i < m_Index - signature.Length + 1; i++)
                {
                    int j = 0;
                    for (; j < signature.Length; j++)
                    {
                        if (m_Memory[i + j] != signature[j])
                        {
                            break;
                        }
                    }
                    if (j == signature.Length)
                    {
                        if (i > 0)
                        {
                            for (j = i; j < m_Index; j++)
                                m_Memory[j - i] = m_Memory[j];
                            m_Index -= i;
                        }
                        return;
                    }
                }
            }
        }

        public int Length
        {
            get
            {
                return m_Index;
            }
        }

        private static void Copy(byte[] source, int indexSource, byte[] destination, int indexDestination, int count)
        {
            try
            {
                int ls = source.Length;
                int ld = destination.Length;
                if ((ls - indexSource < count) || (ld - indexDestination < count))
                    throw new ArgumentException();
                for (int i = 0; i < count; ++i)
                    destination[indexDestination + i] = source[indexSource + i];
            }
            catch (Exception exception)
            {
                // Range errors are logged and swallowed, so a failed copy leaves the destination
                // unchanged instead of throwing to the caller.
                Paint.Logging.Log.Exception(exception);
            }
        }

        /// <summary>
        /// Returns a fresh array holding just the valid bytes, so callers can keep or modify it
        /// without affecting the builder.
        /// </summary>
        public byte[] Buffer
        {
            get 
            {
                byte[] result;
                lock (m_Lock)
                {
                    result = new byte[m_Index];
                    Copy(m_Memory, 0, result, 0, m_Index);
                }
                return result;
            }
        }

        /// <summary>
        /// Uses the same first-match scan as TruncBeforeSignature but only reports the start index,
        /// or -1 when the signature does not occur.
        /// </summary>
        public int IndexOf(byte[] signature)
        {
            lock (m_Lock)
            {
                for (int i = 0; i < m_Index - signature.Length + 1; i++)
                {
                    int j = 0;
                    for (; j < signature.Length; j++)
                    {
                        if (m_Memory[i + j] != signature[j])
                        {
                            break;
                        }
                    }
                    if (j == signature.Length)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public byte this[int index]
        {
            get
            {
                lock (m_Lock)
                {
                    if (index < m_Index)
                        return m_Memory[index];
                }
                // An index at or beyond the valid length throws RankException instead of reading
                // leftover bytes from spare capacity.
                throw new RankException();
            }
        }

        public void Empty()
        {
            m_Index = 0;
        }

        /// <summary>
        /// Removes count bytes at index by shifting the tail left. A range running past the end is
        /// clipped, so Remove(8, 5) on 10 bytes sets count to 2 and leaves 8 bytes.
        /// </summary>
        public void Remove(int index, int count)
        {
            lock (m_Lock)
            {
                if (index + count > m_Index)
                    count = m_Index - index;
                for (int i = index; i < m_Index - count; i++)
                    m_Memory[i] = m_Memory[i + count];
                m_Index -= count;
            }
        }

        public override string ToString()
        {
            string result;
            lock (m_Lock)
            {
                // Decodes only the valid bytes as Windows-1252 text; spare capacity is not
                // included.
                result = Encoding.GetEncoding(1252).GetString(m_Memory, 0, m_Index);
            }
            return result;
        }
    }
}
