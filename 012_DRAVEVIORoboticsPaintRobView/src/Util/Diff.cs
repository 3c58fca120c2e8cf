using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.Paint.RobView.Util
{
    /// <summary>
    /// Line diff of two texts: the shortest edit script (longest common subsequence) of their
    /// lines, given as the changed blocks.
    /// </summary>
    internal class Diff
    {
        /// <summary>
        /// One changed block: deletedA lines from StartA in text A are replaced by insertedB lines
        /// from StartB in text B (0-based line numbers).
        /// </summary>
        internal struct Item
        {
            internal int StartA;
            internal int StartB;
            internal int deletedA;
            internal int insertedB;
        }

        /// <summary>
        /// Splits both texts at '\n' and compares the lines; trimSpace ignores leading and
        /// trailing white space, ignoreSpace treats every run of white space as one blank and
        /// ignoreCase ignores case.
        /// </summary>
        internal static Item[] DiffText(string textA, string textB, bool trimSpace, bool ignoreSpace, bool ignoreCase)
        {
            Dictionary<string, int> codes = new Dictionary<string, int>();
            DiffData dataA = new DiffData(LineCodes(textA, codes, trimSpace, ignoreSpace, ignoreCase));
            DiffData dataB = new DiffData(LineCodes(textB, codes, trimSpace, ignoreSpace, ignoreCase));
            Lcs(dataA, 0, dataA.Length, dataB, 0, dataB.Length);
            return CreateDiffs(dataA, dataB);
        }

        private static int[] LineCodes(string text, Dictionary<string, int> codes, bool trimSpace, bool ignoreSpace, bool ignoreCase)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            int[] result = new int[lines.Length];
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (trimSpace)
                    line = line.Trim();
                if (ignoreSpace)
                    line = Regex.Replace(line, "\\s+", " ");
                if (ignoreCase)
                    line = line.ToLowerInvariant();
                int code;
                if (!codes.TryGetValue(line, out code))
                {
                    code = codes.Count;
                    codes.Add(line, code);
                }
                result[i] = code;
            }
            return result;
        }

        /// <summary>
        /// Marks in both texts the lines that are not part of a longest common subsequence of
        /// A[lowerA, upperA) and B[lowerB, upperB), splitting at the middle snake (linear space).
        /// </summary>
        private static void Lcs(DiffData a, int lowerA, int upperA, DiffData b, int lowerB, int upperB)
        {
            // common prefix and suffix
            while (lowerA < upperA && lowerB < upperB && a.data[lowerA] == b.data[lowerB])
            {
                lowerA++;
                lowerB++;
            }
            while (lowerA < upperA && lowerB < upperB && a.data[upperA - 1] == b.data[upperB - 1])
            {
                upperA--;
                upperB--;
            }

            if (lowerA == upperA)
            {
                while (lowerB < upperB)
                    b.modified[lowerB++] = true;
            }
            else if (lowerB == upperB)
            {
                while (lowerA < upperA)
                    a.modified[lowerA++] = true;
            }
            else
            {
                int x, y;
                MiddleSnake(a, lowerA, upperA, b, lowerB, upperB, out x, out y);
                Lcs(a, lowerA, x, b, lowerB, y);
                Lcs(a, x, upperA, b, y, upperB);
            }
        }

        /// <summary>
        /// Finds a point (x, y) on an optimal edit path that splits it into two halves of about
        /// equal cost, searching forward from the start and backward from the end at once.
        /// </summary>
        private static void MiddleSnake(DiffData a, int lowerA, int upperA, DiffData b, int lowerB, int upperB, out int x, out int y)
        {
            int n = upperA - lowerA;
            int m = upperB - lowerB;
            int max = n + m + 1;
            int delta = n - m;
            bool odd = (delta & 1) != 0;
            int offset = max;
            int[] forward = new int[2 * max + 2];
            int[] backward = new int[2 * max + 2];
            forward[offset + 1] = 0;
            backward[offset + 1] = 0;

            for (int d = 0; d <= (max + 1) / 2; d++)
            {
                for (int k = -d; k <= d; k += 2)
                {
                    int fx;
                    if (k == -d || (k != d && forward[offset + k - 1] < forward[offset + k + 1]))
                        fx = forward[offset + k + 1];
                    else
                        fx = forward[offset + k - 1] + 1;
                    int fy = fx - k;
                    while (fx < n && fy < m && a.data[lowerA + fx] == b.data[lowerB + fy])
                    {
                        fx++;
                        fy++;
                    }
                    forward[offset + k] = fx;
                    // the backward path on diagonal delta - k has reached this point
                    if (odd && k - delta >= -(d - 1) && k - delta <= d - 1 && fx + backward[offset + delta - k] >= n)
                    {
                        x = lowerA + fx;
                        y = lowerB + fy;
                        return;
                    }
                }
                for (int k = -d; k <= d; k += 2)
                {
                    int bx;
                    if (k == -d || (k != d && backward[offset + k - 1] < backward[offset + k + 1]))
                        bx = backward[offset + k + 1];
                    else
                        bx = backward[offset + k - 1] + 1;
                    int by = bx - k;
                    while (bx < n && by < m && a.data[upperA - 1 - bx] == b.data[upperB - 1 - by])
                    {
                        bx++;
                        by++;
                    }
                    backward[offset + k] = bx;
                    if (!odd && delta - k >= -d && delta - k <= d && bx + forward[offset + delta - k] >= n)
                    {
                        x = lowerA + forward[offset + delta - k];
                        y = lowerB + forward[offset + delta - k] - (delta - k);
                        return;
                    }
                }
            }
            throw new InvalidOperationException("No middle snake found");
        }

        private static Item[] CreateDiffs(DiffData a, DiffData b)
        {
            List<Item> result = new List<Item>();
            int lineA = 0;
            int lineB = 0;
            while (lineA < a.Length || lineB < b.Length)
            {
                if (lineA < a.Length && !a.modified[lineA] && lineB < b.Length && !b.modified[lineB])
                {
                    lineA++;
                    lineB++;
                    continue;
                }
                int startA = lineA;
                int startB = lineB;
                while (lineA < a.Length && (lineB >= b.Length || a.modified[lineA]))
                    lineA++;
                while (lineB < b.Length && (lineA >= a.Length || b.modified[lineB]))
                    lineB++;
                if (startA < lineA || startB < lineB)
                    result.Add(new Item { StartA = startA, StartB = startB, deletedA = lineA - startA, insertedB = lineB - startB });
            }
            return result.ToArray();
        }
    }
}
