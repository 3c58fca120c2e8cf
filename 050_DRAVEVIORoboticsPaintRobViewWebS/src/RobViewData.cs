/*
 * Request body for SendOperation, serialized as a WCF data contract. Operation picks the action,
 * and User and Password trigger a login only when both are set. ActivationData, when non-null,
 * replaces BrushDevice and BrushFileToOpen as the plugin input. WindowLocation and WindowSize are
 * read by the size-and-location command, where -1 marks a missing value.
 */
using System;
using System.Security;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.ServiceModel;
using System.Security.Cryptography;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.WebServices
{
    [DataContract]
    public class RobViewData
    {
        [DataMember]
        public Int32 Operation { get; set; }
        [DataMember]
        public string PluginToStart { get; set; }
        [DataMember]
        public string MachineToSelect { get; set; }
        [DataMember]
        public string BrushFileToOpen { get; set; }
        [DataMember]
        public string BrushDevice { get; set; }
        [DataMember]
        public string SaveLocalCopyTo { get; set; }
        [DataMember]
        public String ActivationData { get; set; }
        [DataMember]
        public System.Drawing.Point WindowLocation { get; set; }
        [DataMember]
        public System.Drawing.Size WindowSize { get; set; }
        [DataMember]
        public String User { get; set; }
        [DataMember]
        public String Password { get; set; }
        [DataMember]
        public String RemoteUser { get; set; }

        /// <summary>
        /// Joins five text fields with single spaces, and a null field becomes empty. For example,
        /// setting only PluginToStart to "X" gives "X" followed by four spaces.
        /// </summary>
        public override string ToString()
        {
            return PluginToStart + " " + MachineToSelect + " " + BrushDevice + " " + BrushFileToOpen + " " + SaveLocalCopyTo;
        }

    }
}
