using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    /// <summary>
    /// Shows the content of one file held in temporary storage. Publish writes it to its replica's
    /// master copy, Delete discards the held work.
    /// </summary>
    public class FileViewControl : UserControl
    {
        private readonly TextBox _content = new TextBox
        {
            Dock = DockStyle.Fill,
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            WordWrap = false,
            Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f)
        };
        private RobViewTempStorageInfo _info;

        /// <summary>Raised when the shown file changes: the file, or no file.</summary>
        public event EventHandler<FilesSelectedEventArgs> FilesSelected;

        public FileViewControl()
        {
            Controls.Add(_content);
        }

        internal void Databind(RobViewTempStorageInfo info)
        {
            _info = info;
            _content.Text = string.Empty;
            if (info == null)
            {
                return;
            }
            try
            {
                IFile file = RobViewTempStorage.Current.GetFile(info.ReplicaId, info.Path);
                if (file != null)
                {
                    using (var reader = new StreamReader(file.GetReadStream()))
                    {
                        _content.Text = reader.ReadToEnd().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            FilesSelected?.Invoke(this, new FilesSelectedEventArgs(new List<ITempStorageFile>(), null));
        }

        /// <summary>Publishes the shown file to its master copy.</summary>
        internal void PublishSelected()
        {
            if (_info != null)
            {
                RobViewTempStorage.Current.Publish(_info.ReplicaId, _info.Path);
            }
        }

        /// <summary>Discards the shown file's held work.</summary>
        internal void DeleteSelected()
        {
            if (_info != null)
            {
                RobViewTempStorage.Current.DiscardWork(_info.ReplicaId, _info.Path);
            }
        }
    }
}
