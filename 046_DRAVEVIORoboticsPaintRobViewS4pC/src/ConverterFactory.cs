/*
 * Creates the converter. Each call logs, at Info level, the full name of the assembly that holds
 * the Rapid Document type, then returns a new S4pConverter.
 */
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    public class ConverterFactory
    {
        public static IS4pConverter GetConverter()
        {
            PluginAPI.Logger.Internal.LogMessage(Severity.Info, "ConverterFactory", "Using Rapid version " + typeof(Document).Assembly.FullName);
            return new S4pConverter();
        }
    }
}
