using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util
{
    /// <summary>
    /// Class representing one diff operation.
    /// </summary>
    public class Diff
    {
        /// <summary>
        /// One of: INSERT, DELETE or EQUAL.
        /// </summary>
        public Operation operation;
        /// <summary>
        /// The text associated with this diff operation.
        /// </summary>
        public String text;

        /**
         * Constructor.  Initializes the diff with the provided values.
         * @param operation One of INSERT, DELETE or EQUAL.
         * @param text The text being applied.
         */
        public Diff(Operation operation, String text)
        {
            // Construct a diff with the specified operation and text.
            this.operation = operation;
            this.text = text;
        }

        /**
         * Display a human-readable version of this Diff.
         * @return text version.
         */
        public override string ToString()
        {
            // Newlines are shown as '¶' so the output stays on one line. text must not be null
            // here.
            string prettyText = text.Replace('\n', '¶');
            return "Diff(" + this.operation + ",\"" + prettyText + "\")";
        }

        /**
         * Is this Diff equivalent to another Diff?
         * @param obj Another Diff to compare against.
         * @return true or false.
         */
        public override bool Equals(Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Diff return false.
            Diff p = obj as Diff;
            // The cast to Object forces a reference comparison, bypassing any == overload.
            if ((Object)p == null)
            {
                return false;
            }

            // Return true if the fields match.
            return p.operation == this.operation && p.text == this.text;
        }

        /// <summary>
        /// This typed overload avoids the cast and must stay consistent with Equals(Object).
        /// </summary>
        public bool Equals(Diff obj)
        {
            // If parameter is null return false:
            if ((object)obj == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (obj.operation == this.operation) && (obj.text == this.text);
        }

        public override int GetHashCode()
        {
            // The hash uses the same two fields as Equals, so equal diffs hash alike. text must
            // not be null.
            return text.GetHashCode() ^ operation.GetHashCode();
        }

    }
}
