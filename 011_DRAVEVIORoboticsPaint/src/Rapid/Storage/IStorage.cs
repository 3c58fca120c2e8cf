/*
 * Line-addressed text storage with edit operations that each have a matching event; TextReplaced
 * handlers receive two ranges. Storage.Diff compares two storages only through Lines and GetText.
 */
namespace DRAVEVIO.Robotics.Paint.Rapid.Storage
{
    public interface IStorage
    {
        string GetText(TextRange range);

        string GetText(int line);

        int Lines { get; }

        void Insert(TextPosition position, string text, out TextRange range);

        void Delete(TextRange range);

        TextRange Replace(TextRange range, string text);

        event Handler<TextRange> TextInserted;

        event Handler<TextRange> TextDeleted;

        event Handler<TextRange, TextRange> TextReplaced;
    }
}
