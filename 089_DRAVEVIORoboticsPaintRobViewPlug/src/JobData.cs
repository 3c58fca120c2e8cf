using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// Display record for one listed job; holds names, not the program and material indices.
    /// </summary>
    public class JobData
    {
        private string _programName;

        public JobData(int id, int jobNum, string program, string material, int option, int quantity)
        {
            ID = id;
            JobNumber = jobNum;
            _programName = program;
            Material = material;
            Option = option;
            Quantity = quantity;
        }

        public int ID
        {
            get;
            set;
        }

        public int JobNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Null or empty names read back as "No Program", matching the NoProgram entry's text; the
        /// setter stores the raw value.
        /// </summary>
        public string Program
        {
            get
            {
                if (string.IsNullOrEmpty(_programName))
                {
                    return "No Program";
                }
                return _programName;
            }
            set { _programName = value; }
        }

        public string Material { get; set; }

        public int Option { get; set; }

        public int Quantity { get; set; }
    }
}
