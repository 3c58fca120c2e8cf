/*
 * Public contract of the converter. Configure replaces the settings; the Convert methods convert
 * one file to a given path or to the default target folder; ConvertFolder converts a whole folder.
 * Cancel stops a folder run, and ConverterProgress reports each file.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    public interface IS4pConverter
    {
        void Configure(S4pConverterSettings settings);
        List<IConverterMessage> Convert(string oldfilePath, string newFilePath);
        List<IConverterMessage> Convert(string fileName);
        List<IConverterMessage> ConvertFolder(string folder);
        void Cancel();
        event EventHandler<S4pConverterEventArgs> ConverterProgress;
    }
}
