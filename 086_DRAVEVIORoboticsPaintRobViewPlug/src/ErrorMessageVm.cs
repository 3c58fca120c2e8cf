/*
 * Exposes a parser ErrorMessage to the error list as read-only bindable properties, passing its
 * file, position, message, id and level through unchanged. It adds a localized severity label and
 * the file name cut from the full path.
 */
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    public class ErrorMessageVm : BindableBase
    {
        private Dravevio.Robotics.Parsers.ErrorMessage _errorMessage;

        public ErrorMessageVm(Dravevio.Robotics.Parsers.ErrorMessage errorMessage)
        {
            _errorMessage = errorMessage;
        }

        public string File 
        { 
            get { return _errorMessage.FilePath; }
        }

        public int Line
        {
            get { return _errorMessage.Line; }
        }

        public int Column
        {
            get { return _errorMessage.Column; }
        }

        public string Message
        {
            get { return _errorMessage.Message; }
        }

        public string ErrorId
        {
            get { return _errorMessage.ErrorId; }
        }

        public int Severity
        {
            get { return _errorMessage.Level; }
        }

        public string LevelText
        {
            get 
            {
                // Level 1 reads as Error and level 5 as Info; any other level, 0 included, reads
                // as Warning.
                return _errorMessage.Level == 1 ?
                    Translation.GetString("Error") : 
                    _errorMessage.Level == 5 ?
                        Translation.GetString("Info") :
                        Translation.GetString("Warning"); 
            }
        }

        public string FileName
        {
            // Drops the directories, so a path ending in progs\main.mod yields main.mod.
            get { return Path.GetFileName(File); }
        }
    }
}
