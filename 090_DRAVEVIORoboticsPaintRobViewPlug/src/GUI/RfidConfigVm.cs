/*
 * Builds one view model per controller that has an rfid.sys file in its replica and saves them all
 * together. GetData fills Items from the plant structure, and SaveAll later asks every item to
 * write its file back.
 */
using System;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using System.Windows.Controls;
using System.Windows;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.GUI
{
    public class RfidConfigVm : BindableBase
    {
        private ObservableCollection<RobotRfidConfigVm> _items = new ObservableCollection<RobotRfidConfigVm>();
        public ObservableCollection<RobotRfidConfigVm> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        /// <summary>
        /// Items only grows here, so a second call adds each controller again.
        /// </summary>
        public void GetData()
        {
            foreach (var controller in PluginAPI.RobView.API.PlantStructure.GetAllElements<IController>())
            {
                try
                {
                    IFile file = null;
                    // A file in cbp takes priority, and eic is the fallback when cbp is missing or
                    // holds no rfid.sys; controllers with neither file are left out.
                    if (controller.Replica.DirectoryExist("cbp"))
                    {
                        file = controller.Replica.GetFile(@"cbp/rfid.sys");
                    }
                    if (file == null)
                    {
                        file = controller.Replica.GetFile(@"eic/rfid.sys");
                    }
                    if (file != null)
                    {
                        Items.Add(new RobotRfidConfigVm(controller, file));
                    }
                }
                catch (Exception ex)
                {
                    PluginAPI.Logger.Internal.LogException(ex);
                }
            }
        }

        internal bool SaveAll()
        {
            bool anyChange = false;
            foreach(var i in Items)
            {
                // The |= operator does not short-circuit, so every item is saved even after an
                // earlier one has reported a change; with || the later items would be skipped.
                anyChange |= i.SaveToFile();
            }
            return anyChange;
        }
    }
}
