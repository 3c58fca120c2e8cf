using System.Collections.Generic;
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

        /// <summary>
        /// One row per queued job as the job queue control lists it: job number from 1 in queue
        /// order, program and material by alias (else by name), option and quantity.
        /// </summary>
        public static List<JobData> FromQueue(IList<IJobData> queue)
        {
            var rows = new List<JobData>();
            if (queue == null)
            {
                return rows;
            }
            for (int i = 0; i < queue.Count; i++)
            {
                IJobData job = queue[i];
                IProgram program = job.GetProgram();
                IMaterial material = job.GetMaterial();
                rows.Add(new JobData(job.ID, i + 1,
                    program == null ? null : (string.IsNullOrEmpty(program.Alias) ? program.ToString() : program.Alias),
                    material == null ? job.Material.ToString() : (string.IsNullOrEmpty(material.Alias) ? material.ToString() : material.Alias),
                    job.Option, job.Quantity));
            }
            return rows;
        }

        /// <summary>
        /// Puts the job the editor returned into the queue: a new job is appended, an inserted one
        /// goes to its position, an edited one is changed in place. False when the queue refuses it.
        /// </summary>
        public static bool Save(IJobQueue queue, IJobData job, EditType editType)
        {
            switch (editType)
            {
                case EditType.Insert:
                    return queue.Insert(job);
                case EditType.Edit:
                    return queue.ModifyJob(job);
                default:
                    return queue.Append(job);
            }
        }
    }
}
