/*
 * Immutable pair of a text range and the text for it, which Convert2InlineRobtargetCommand records
 * for each replacement. The optional flag defaults to false.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Convert2InlineRobtargetCommand textRange and text.
    /// </summary>
    internal class UndoRedoInfo
    {
        internal DRAVEVIO.Robotics.Paint.Rapid.TextRange Range { get; }
        internal string Text { get; }
        internal bool LineFlag { get; }

        internal UndoRedoInfo(DRAVEVIO.Robotics.Paint.Rapid.TextRange range, string text, bool lineFlag = false)
        {
            this.Range = range;
            this.Text = text;
            this.LineFlag = lineFlag;
        }
    }
}
