/*
 * Defines the result contract: three severity levels in rising order, and a read-only message that
 * carries the source and target paths, the line, the text and the severity.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    public enum ConverterSeverity
    {
        Info = 0,
        Warning,
        Error
    }

    public interface IConverterMessage
    {
        string FileName { get;}
        string FullPathOld { get;}
        string FullPathNew { get;}
        int LineNumber { get;}
        string Message { get;}
        ConverterSeverity Severity { get;}
    }
}
