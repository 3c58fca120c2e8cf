namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Abstract message class defining the main fields for a RobApi message using 1Direct Unlimited.
    /// </summary>
    public abstract class RobApiMessage
    {
       /// <summary>
        /// Standard header.
        /// </summary>
        /// <value>
        /// Header.
        /// </value>
        public RLMHeader Rlm { get; private set; }

        /// <summary>
        /// Application header.
        /// </summary>
        /// <value>
        /// Header.
        /// </value>
        public RAMHeader Ram { get; private set; }

        /// <summary>
        /// Gets a list of Robot Application Messages
        /// </summary>
        /// <value>
        /// A list of <see cref="RAD"/>s
        /// </value>
        public List<RAD> Rads { get; private set; } = new List<RAD>();


        /// <summary> Initializes a new instance of the <see cref="RobApiMessage"/> class. </summary>
        protected RobApiMessage()
        {
            Rlm = new RLMHeader();
            Ram = new RAMHeader();
        }

        /// <summary> Initializes a new instance of the <see cref="RobApiMessage" /> class. </summary>
        /// <param name="rlm">Rlm.</param>
        /// <param name="ram">Ram.</param>
        /// <param name="rads">Rads.</param>
        protected RobApiMessage(RLMHeader rlm, RAMHeader ram, params RAD[] rads)
        {
            Rlm = rlm;
            Ram = ram;
            foreach (var rad in rads)
            {
                Rads.Add(rad);
            }
        }

        /// <summary> Fills the ram. </summary>
        /// <param name="causeOfTransmission">The cause of transmission.</param>
        /// <param name="control1">The control 1.</param>
        /// <param name="control2">The control 2.</param>
        public void FillRAM(RAMCauseOfTransmission causeOfTransmission, uint control1, uint control2)
        {
            Ram.RAMCauseOfTrans = causeOfTransmission;
            Ram.RAMControl1 = control1;
            Ram.RAMControl2 = control2;
            // RAMNoOfRad is a single byte, so more than 255 RADs would wrap.
            Ram.RAMNoOfRad = (byte)Rads.Count;
            Ram.RAMHdrSize = 12;
        }

        /// <summary> Fills the rlm. </summary>
        /// <param name="rlmService">The RLM service.</param>
        public void FillRLM(RLMService rlmService)
        {
            // FillRLM must be called after FillRAM and after all RADs have been added, or
            // RLMLength will be stale.
            Rlm.RLMHdrStart = 41378;
            Rlm.RLMVersion = 1;
            Rlm.RLMHdrSize = 12;
            // The total length is both headers plus all RADs plus the trailing 0xDE byte. For
            // example, one RAD of length 14 gives 12 + 12 + 14 + 1 = 39.
            Rlm.RLMLength = (uint)(Rlm.RLMHdrSize + Ram.RAMHdrSize + Rads.Sum(x => x.RADLength) + 1);
            Rlm.RLMService = rlmService;
        }

        /// <summary> Converts to string. </summary>
        /// <returns> A <see cref="string"/> that represents this instance. </returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(string.Format("{0} {1}  ", Rlm.RLMService, Ram.RAMCauseOfTrans));
            // Zero characters are shown as '¤' so the field separators are visible in the trace
            // log.
            this.Rads.ForEach(rad => sb.Append(string.Format("{0}:[{1}] ", rad.RADEncoding, rad.DataAsString().Replace('\0', '¤'))));
            return sb.ToString();
        }
    }
}
