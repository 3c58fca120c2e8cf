using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    /// <summary>The start page: what the tool does, shown until a tree node is selected.</summary>
    public class InfoViewControl : UserControl
    {
        public InfoViewControl()
        {
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(12),
                Text = Translation.GetString("InfoViewText",
                    "Files saved while their controller or IPS was offline are held in temporary storage.\n" +
                    "Select a machine, a replica or a file to see what is held, then Publish it to the master copy or Discard it.")
            });
        }
    }

    /// <summary>The path, machine and description of one held file.</summary>
    public class InfoControl : UserControl
    {
        private readonly Label _text = new Label { Dock = DockStyle.Fill, Padding = new Padding(6) };

        public InfoControl()
        {
            Controls.Add(_text);
        }

        internal void Databind(RobViewTempStorageInfo info)
        {
            _text.Text = info == null ? string.Empty :
                string.Format("{0}\n{1}: {2}\n{3}", info.Path, info.MachineName, info.ReplicaId, info.Description);
        }
    }

    /// <summary>The machine's name and whether its controller and IPS are connected.</summary>
    public class MachineStatusControl : UserControl
    {
        private readonly Label _text = new Label { Dock = DockStyle.Fill, Padding = new Padding(6), Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };

        public MachineStatusControl()
        {
            Controls.Add(_text);
        }

        internal void Databind(IMachine machine)
        {
            if (machine == null)
            {
                _text.Text = string.Empty;
                return;
            }
            string text = machine.Name;
            if (machine.Controller != null)
                text += "\n" + Translation.GetString("Controller", "Controller") + ": " + (machine.Controller.Connected ? Translation.GetString("Online", "Online") : Translation.GetString("Offline", "Offline"));
            if (machine.IPS != null)
                text += "\n" + Translation.GetString("IPS", "IPS") + ": " + (machine.IPS.Connected ? Translation.GetString("Online", "Online") : Translation.GetString("Offline", "Offline"));
            _text.Text = text;
        }
    }
}
