/*
 * Edits Rapid document text by line-and-column position; GetContext returns the Rapid item at a
 * position and its range through the out parameter.
 */
namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public interface IDocument
    {
        void Insert(TextPosition position, string text, out TextRange range);

        void Delete(TextRange range);

        TextRange Replace(TextRange range, string text);

        RapidItem GetContext(TextPosition textPosition, out TextRange range);
    }
}
