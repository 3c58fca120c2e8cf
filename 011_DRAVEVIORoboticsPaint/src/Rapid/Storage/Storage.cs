using System;

using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.Rapid.Storage
{
    /// <summary>
    /// Compares two storages line by line and reports one contiguous change that turns storage1
    /// into storage2.
    /// </summary>
    public sealed class Storage
    {
        /// <summary>
        /// Returns false when nothing differs. Otherwise range is in storage1 coordinates and text
        /// is the storage2 text that replaces it. Example: old lines [A, C] and new [A, B, C] give
        /// an empty range at (1,0) and text "B\r\n".
        /// </summary>
        public static bool Diff(IStorage storage1, IStorage storage2, out TextRange range, out string text)
        {
            text = string.Empty;
            string oldString, newString;
            // Start.Line -1 means no differing line has been found yet; End (-1,-1) is what
            // TextPosition treats as end of text and end of line.
            TextRange newRange = new TextRange(-1, 0, -1, -1);
            range = new TextRange(-1, 0, -1, -1);
            int minLines = Math.Min(storage1.Lines, storage2.Lines);
            int i;
            // Only the common line count is scanned, so when one storage merely has extra lines at
            // the end, Start.Line stays -1.
            for (i = 0; i < minLines; i++)
            {
                if (!storage1.GetText(i).Equals(storage2.GetText(i)))
                {
                    range.Start.Line = i;
                    break;
                }
            }
            // Covers both -1, where all common lines matched, and 0, where the very first line
            // differs.
            if (range.Start.Line < 1)
            {
                // There is no match at start
                if (storage1.Lines == storage2.Lines)
                {
                    // There is no match at all, the storages most be equal.
                    if (storage1.Lines == 0)
                    {
                        // Both storages are totally empty: No difference.
                        return false;
                    }
                    oldString = storage1.GetText(0);
                    newString = storage2.GetText(0);
                    if (oldString.Equals(newString))
                    {
                        // The reason there was no match at start was
                        // that we started comparing at line 1 which is wrong.
                        return false;
                    }
                }
                // Reached only when the line counts differ and no common line differs, so the
                // change is lines added to or removed from the end.
                if (range.Start.Line < 0)
                {
                    // there are no common lines at start
                    if (storage1.Lines < storage2.Lines)
                    {
                        // Text should be copied from storage2: the range
                        // in `storage1` will be empty, but `range` will
                        // span the new text.
                        range.Start = TextPosition.End;
                        range.End = TextPosition.End;
                        // Copies storage2 from the line just past storage1's last line through the
                        // end of text.
                        text = storage2.GetText(new TextRange(
                            new TextPosition(storage1.Lines, 0), TextPosition.End));
                    }
                    else
                    {
                        // Text should be deleted: the range in `storage1` will
                        // span the text to be deleted, but `range` will be empty.
                        // It runs from the end of storage2's last line through storage1's last
                        // line, so no empty line is left; an empty storage2 clears all.
                        range.Start.Line = 0;
                        range.End = TextPosition.End;
                        if (storage2.Lines > 0)
                        {
                            range.Start = new TextPosition(storage2.Lines - 1, storage2.GetText(storage2.Lines - 1).Length);
                            range.End = new TextPosition(storage1.Lines - 1, -1);
                        }
                        text = "";
                    }
                    return true;
                }
            }

            // find range in storage1 or storage2 (the range must always have the same
            // size, but not find the same range even if it is!)
            newRange.Start.Line = range.Start.Line;

            // There is at least one common text line in both inputs.
            // Step down in both inputs to find where the common text End.
            for (i = 1; i <= minLines - range.Start.Line; i++)
            {
                // text is scratch here; it is overwritten before every return.
                text = storage1.GetText(storage1.Lines - i);
                if (!text.Equals(storage2.GetText(storage2.Lines - i)))
                    break;
                newRange.End.Line = storage2.Lines - i;
                range.End.Line = storage1.Lines - i;
            }

            // Matches one line inserted in storage2 right above the common suffix, with storage1
            // unchanged at that point.
            if ((range.Start.Line == range.End.Line) &&
                ((newRange.Start.Line + 1) == newRange.End.Line))
            {
                // This matches another, trivial rule:
                // If we have a string replacement whose end to start distance
                // is only a one-liner, check if the non-overlapping parts of he
                // string are the same(probably not since we passed line change test),
                // and they are not we return an entire empty string as the range
                // changed string, since it is just a one-liner.
                oldString = storage1.GetText(range.Start.Line);
                newString = storage2.GetText(newRange.End.Line);
                if (oldString.Equals(newString))
                {
                    range.End.Column = 0;
                    // Start.Column is still 0, so the whole new line and its break are inserted
                    // without removing anything.
                    text = storage2.GetText(newRange.Start.Line) + "\r\n";
                    return true;
                }
            }

            // check if whole lines are equal after the last text line
            oldString = storage1.GetText(range.End.Line);
            // Example: old [A, B, C] and new [A, C] give range (1,0)-(2,0) and an empty text,
            // deleting line B whole.
            if ((newString = storage2.GetText(newRange.End.Line)).Equals(oldString)
                && newRange.Start.Line == newRange.End.Line)
            {
                // hack, we must have an empty range 0,0 - 0,0 otherwise when range.End.Line is
                // in next method we will perform a change of On character too much.
                range.End.Column = 0;
                newRange.End.Column = 0;
            }
            else
            {
                // check also for column differences between these storages, on both ends of the text
                oldString = storage1.GetText(range.Start.Line);
                // newRange.Start.Line equals range.Start.Line, so this reads the matching line of
                // storage2. The loop below counts the leading characters both share.
                newString = storage2.GetText(range.Start.Line);
                int len = Math.Min(oldString.Length, newString.Length);

                for (i = 0; i < len; i++)
                {
                    char c = oldString[i];
                    if (!c.Equals(newString[i]))
                        break;
                    range.Start.Column++;
                }
                // diff from start of text
                newRange.Start.Column = range.Start.Column;

                // check for column diff at end of text
                int tab;
                if (range.Start.Line != range.End.Line)
                {
                    oldString = storage1.GetText(range.End.Line);
                    newString = storage2.GetText(newRange.End.Line);
                    if ((newString.Equals(oldString)) && (newRange.End.Line > 0))
                    {
                        range.End.Line--;
                        newRange.End.Line--;
                        oldString = storage1.GetText(range.End.Line);
                        newString = storage2.GetText(newRange.End.Line);
                        // Stepping up can put newRange's end before its start. The change then
                        // falls back to whole lines from column 0, with the end lines restored.
                        if (newRange.Start > newRange.End)
                        {
                            range.Start.Column = 0;
                            range.End.Column = 0;
                            range.End.Line++;
                            newRange.Start.Column = 0;
                            newRange.End.Column = 0;
                            newRange.End.Line++;
                        }
                    }
                    len = Math.Min(oldString.Length, newString.Length);
                    // Start and end are on different lines, so the prefix on the start line does
                    // not limit the suffix scan.
                    tab = 0;
                }
                else
                {
                    // `range.Start.Line` == `range.End.Line`: Only one row of changed or empty strings
                    oldString = storage1.GetText(range.End.Line);
                    newString = storage2.GetText(newRange.End.Line);
                    len = Math.Min(oldString.Length, newString.Length);
                    // On a single line the suffix scan must not reach back into the prefix already
                    // counted.
                    tab = range.Start.Column;
                }

                // Example: old "MoveL p1;" and new "MoveL p22;" share 7 leading characters and 1
                // trailing character. Range covers old columns 7 to 8, and the text is storage2
                // columns 7 to 9, "22".
                for (i = 1; i <= len - tab; i++)
                {
                    int ixOld = oldString.Length - i;
                    int ixNew = newString.Length - i;
                    // Stops before the suffix would overlap the prefix in either string, as in
                    // "ab" changed to "abab".
                    if (ixOld < 0 || ixNew < 0 || ixOld < range.Start.Column || ixNew < newRange.Start.Column)
                        break;
                    if (!oldString[ixOld].Equals(newString[ixNew]))
                        break;
                    // If no trailing character matches, End.Column keeps its earlier value. That
                    // is -1 (end of line) unless it was reset to 0 above.
                    range.End.Column = ixOld;
                    newRange.End.Column = ixNew;
                }
            }
            // The text is always read from storage2 through newRange, because the change can sit
            // on different line numbers in the two storages.
            text = storage2.GetText(newRange);
            return true;
        }
    }
}
