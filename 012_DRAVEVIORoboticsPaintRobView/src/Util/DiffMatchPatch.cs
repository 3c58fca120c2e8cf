using System.Collections.Generic;
using System.Text;
using Dmp = AbrarJahin.DiffMatchPatch;
using PluginDiff = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util.Diff;
using PluginOperation = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util.Operation;

namespace DRAVEVIO.Robotics.Paint.RobView.Util
{
    /// <summary>
    /// Character diff of two texts over PluginAPI's Diff type; the diff itself is done by the
    /// diff-match-patch package. CreateRemoveLog and CreateInsertLog give the removed and the
    /// inserted fragments, one per line.
    /// </summary>
    internal class diff_match_patch
    {
        private readonly Dmp.diff_match_patch m_dmp = new Dmp.diff_match_patch();

        public List<PluginDiff> diff_main(string text1, string text2)
        {
            return ToPlugin(m_dmp.diff_main(text1, text2));
        }

        /// <summary>
        /// Merges small equalities into the edits around them so the result reads as words and
        /// lines rather than single characters.
        /// </summary>
        public void diff_cleanupSemantic(List<PluginDiff> diffs)
        {
            List<Dmp.Diff> dmpDiffs = new List<Dmp.Diff>();
            foreach (PluginDiff diff in diffs)
                dmpDiffs.Add(new Dmp.Diff((Dmp.Operation)(int)diff.operation, diff.text));
            m_dmp.diff_cleanupSemantic(dmpDiffs);
            diffs.Clear();
            diffs.AddRange(ToPlugin(dmpDiffs));
        }

        public string CreateRemoveLog(List<PluginDiff> diffs)
        {
            return CreateLog(diffs, PluginOperation.DELETE);
        }

        public string CreateInsertLog(List<PluginDiff> diffs)
        {
            return CreateLog(diffs, PluginOperation.INSERT);
        }

        private static string CreateLog(List<PluginDiff> diffs, PluginOperation operation)
        {
            StringBuilder log = new StringBuilder();
            foreach (PluginDiff diff in diffs)
            {
                if (diff.operation == operation)
                    log.AppendLine(diff.text);
            }
            return log.ToString();
        }

        private static List<PluginDiff> ToPlugin(List<Dmp.Diff> diffs)
        {
            List<PluginDiff> result = new List<PluginDiff>();
            foreach (Dmp.Diff diff in diffs)
                result.Add(new PluginDiff((PluginOperation)(int)diff.operation, diff.text));
            return result;
        }
    }
}
