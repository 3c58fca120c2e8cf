/*
 * Minimal char buffer used as a reusable token accumulator: text is appended, compared in place
 * against characters or strings, trimmed and reset without building a string. m_Length counts the
 * valid chars, and the capacity grows in whole frames of the constructor's buffer size. Clear and
 * Trunc only move the length, so the allocated array is reused.
 */
using System;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.Collections
{
    public class StringBuilder
    {
        private const int _DefaultBufferSize = 4096;

        private int m_BufferSize;
        private int m_Length;
        private char[] m_Buffer;

        public int Length
        {
            get { return m_Length; }
        }

        public StringBuilder()
            : this(_DefaultBufferSize)
        {
        }

        public StringBuilder(int buffer_size)
        {
            m_BufferSize = buffer_size;
            m_Buffer = new char[buffer_size];
            m_Length = 0;
        }

        public void Clear()
        {
            m_Length = 0;
        }

        public void Append(char ch)
        {
            // Uses >= so a frame is added when the char would fill the last slot. At length 4095
            // in a 4096 buffer, appending grows the capacity to 8192 first.
            if (m_Length + 1 >= m_Buffer.Length)
                IncreaseBuffer(1);
            m_Buffer[m_Length++] = ch;
        }

        public void Append(string text)
        {
            if (m_Length + text.Length > m_Buffer.Length)                        // Allocate more if necessary
            {
                // Rounds the shortfall up to whole frames: length 4090 in a 4096 buffer plus 20
                // chars is 14 short, which gives one frame and 8192 chars.
                int extra_needed = m_Length + text.Length - m_Buffer.Length;
                int frames_needed = extra_needed / m_BufferSize;
                if (extra_needed % m_BufferSize != 0)
                    frames_needed++;
                IncreaseBuffer(frames_needed);
            }
            for (int i = 0; i < text.Length; i++)
                m_Buffer[m_Length++] = text[i];
        }

        private void IncreaseBuffer(int frames)
        {
            // Only reallocates and copies; callers decide how many frames to add, and the used
            // length is unchanged.
            char[] buffer = new char[m_Buffer.Length + frames * m_BufferSize];      // Allocate more

            for (int i = 0; i < m_Buffer.Length; i++)                               // Copy existing data
                buffer[i] = m_Buffer[i];

            m_Buffer = buffer;                                                      // Swap buffer
        }

        public override string ToString()
        {
            return new string(m_Buffer, 0, m_Length);
        }

        public bool TokenEquals(char ch)
        {
            if (m_Length != 1)
                return false;
            return (ch == m_Buffer[0]);
        }

        /// <summary>
        /// Clearing bit 0x20 folds ASCII lower case onto upper case, so 'a' (0x61) and 'A' (0x41)
        /// compare equal. The lengths must match before any character is checked.
        /// </summary>
        public bool TokenEqualsNoCase(string other)
        {
            if (m_Length != other.Length)
                return false;
            for (int i = 0; i < m_Length; i++)
                if ((other[i] & ~0x20) != (m_Buffer[i] & ~0x20))
                    return false;
            return true;
        }

        public bool TokenEquals(string other)
        {
            if (m_Length != other.Length)
                return false;
            for (int i = 0; i < m_Length; i++)
                if (other[i] != m_Buffer[i])
                    return false;
            return true;
        }

        public void Trunc(int position)
        {
            // Only shortens; a position at or beyond the current length leaves it unchanged.
            m_Length = (position < m_Length) ? position : m_Length;
        }

        public void Remove(int index, int length)
        {
            int i = index;
            int lastIndex = Math.Min(index + length, m_Length);
            for (i = index; i < m_Length; i++)
            {
                if (i + length >= m_Length)
                    break;
                m_Buffer[i] = m_Buffer[i + length];
            }
            m_Length = i;
        }

        public bool StartsWith(char ch)
        {
            if (m_Length == 0)
                return false;
            return ch == m_Buffer[0];
        }

        public bool StartsWithNoCase(char ch)
        {
            if (m_Length == 0)
                return false;
            return (ch & ~0x20) == (m_Buffer[0] & ~0x20);
        }

        /// <summary>
        /// Clears first, then appends char by char, so the buffer grows through the single-char
        /// path as needed.
        /// </summary>
        public void SetFrom(string other)
        {
            Clear();
            foreach (char ch in other)
                Append(ch);
        }

        /// <summary>
        /// Returns '\0' for an empty buffer, the same value as a token that begins with a null
        /// char.
        /// </summary>
        public char GetFirstChar()
        {
            if (m_Length == 0)
                return '\0';
            return m_Buffer[0];
        }
    }
}
