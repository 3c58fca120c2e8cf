namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Factory for creating <see cref="RobApiMessage"/>'s
    /// </summary>
    public static class RobApiMessageFactory
    {
        /// <summary>
        /// ISO 8859-1 encoding
        /// </summary>
        public static readonly Encoding ISO_8859_1 = Encoding.GetEncoding(28591);

        private const uint CID = 0;

        /// <summary>
        /// Creates the specified message type from the RLM, RAM and a list of RAD's
        /// </summary>
        /// <param name="rlm">RLM</param>
        /// <param name="ram">RAM</param>
        /// <param name="rads">RAD list</param>
        /// <returns>A <see cref="RobApiMessage"/></returns>
        internal static RobApiMessage Create(RLMHeader rlm, RAMHeader ram, List<RAD> rads)
        {
            // Only AYA and Response get typed messages. Every other cause becomes a RawMessage
            // that keeps all its RADs.
            switch (ram.RAMCauseOfTrans)
            {
                case RAMCauseOfTransmission.AYA:
                    // This is an I'm alive message
                    return new AreYouAliveMessage(rlm, ram);
                case RAMCauseOfTransmission.Response:
                    // This is a event message or a response to a read/write (with RAM header, see section 3.8)
                    return new ControlMessage(rlm, ram, rads);
                default:
                    return new RawMessage(rlm, ram, rads);
            }
        }

        /// <summary>
        /// Creates a request message which is used when reading or writing a message
        /// </summary>
        /// <param name="cmd">Type of command, usually read or write</param>
        /// <param name="url">URL of the action</param>
        /// <param name="property">Property requested</param>
        /// <param name="arguments">Arguments</param>
        /// <returns>A <see cref="RobApiMessage"/> which was expected as a response</returns>
        public static RobApiMessage CreateRequestMessage(string cmd, string url, string property, string arguments)
        {
            // The body is a sequence of zero-terminated fields: command, url, optional property,
            // optional arguments, and then an empty data-type field.
            var data = new StringBuilder();
            // Command
            data.Append(cmd.ToUpperInvariant() + '\0');
            // URL
            data.Append(url + '\0');
            // Property
            if (property != null)
            {
                data.Append(property + '\0');
            }
            // Body
            byte[] body;
            // "setu" arguments are encoded as UTF-8 while the rest is ISO 8859-1, so the two parts
            // are encoded separately and then joined. The two trailing bytes stay zero from array
            // allocation and act as the 0x0000 suffix.
            if (string.Equals(cmd, "setu", StringComparison.OrdinalIgnoreCase))
            {
                byte[] data1bytes = RobApiMessageFactory.ISO_8859_1.GetBytes(data.ToString());
                byte[] arg1bytes = Encoding.UTF8.GetBytes(arguments);
                // Suffix with 0x0000
                body = new byte[data1bytes.Length + arg1bytes.Length + 2];
                Array.Copy(data1bytes, 0, body, 0, data1bytes.Length);
                Array.Copy(arg1bytes, 0, body, data1bytes.Length, arg1bytes.Length);
            }
            else
            {
                // Arguments
                if (arguments != null)
                {
                    // A null arguments value is skipped, but an empty string still adds its
                    // terminator. CreateSubscribeMessage skips empty arguments as well.
                    data.Append(arguments + '\0');
                }

                data.Append('\0'); // Data type (contains no data)
                body = RobApiMessageFactory.ISO_8859_1.GetBytes(data.ToString());
            }

            return CreateFromRAD(body, RADFormatType.FormatType_1); // Text clear format
        }

        /// <summary>
        /// Creates a subscribe message.
        /// </summary>
        /// <param name="url">URL of the action</param>
        /// <param name="property">Property requested</param>
        /// <param name="arguments">Arguments</param>
        /// <param name="option">Unique service identifier</param>
        /// <param name="polltime">Update time for events (in milliseconds). If polltimer=0 the controller will set is to 100 ms as a default value.</param>
        /// <returns>The created message</returns>
        /// <remarks>
        /// Format of SUBSCRIBE message concluded
        /// SUBSCRIBE<I>{url}\0{Data}\0\0{Option}\0{Polltimer}\0\0
        /// |                                           |
        /// |--------------------data-----------------------||--ret-||-------optional---------|
        /// If subscription should be made to an event, the Option should contain the CID of the read/write.
        /// If polltimer is omitted, the default value 0 is assumed.
        /// </remarks>
        public static RobApiMessage CreateSubscribeMessage(string url, string property, string arguments, uint option, uint polltime)
        {
            var data = new StringBuilder();
            // Command
            data.Append("SUBSCRIBE" + '\0');
            // URL
            data.Append(url + '\0');
            // Property
            if (property != null)
            {
                data.Append(property + '\0');
            }

            // Arguments
            if (arguments?.Length > 0)
            {
                data.Append(arguments + '\0');
            }

            data.Append('\0'); // Data type (contains no data)
            // Option and polltime are written as decimal text, not binary. For example, option 7
            // becomes the character '7'.
            data.Append(option);
            data.Append('\0');
            // 0xFFFFFFFE is sent as "-2" rather than as its unsigned decimal value.
            if (polltime == 0xFFFFFFFE)
            {
                data.Append("-2");
            }
            else
            {
                data.Append(polltime);
            }

            data.Append('\0');
            data.Append('\0'); // Optional data
            // Subscribe messages use FormatType_3, while request and unsubscribe messages use
            // FormatType_1.
            return CreateFromRAD(RobApiMessageFactory.ISO_8859_1.GetBytes(data.ToString()), RADFormatType.FormatType_3);
        }

        /// <summary>
        /// Creates a unsubscribe message.
        /// </summary>
        /// <param name="url">URL of the event.</param>
        /// <param name="eventId">The event identifier.</param>
        /// <returns>The created message structure</returns>
        public static RobApiMessage CreateUnsubscribeMessage(string url, int eventId)
        {
            var data = new StringBuilder();
            // Command
            data.Append("UNSUBSCRIBE" + '\0');
            // URL
            data.Append(url + '\0');
            // End of URL
            data.Append('\0');
            // Event
            data.Append(eventId.ToString() + '\0');
            data.Append('\0'); // Optional data
            return CreateFromRAD(RobApiMessageFactory.ISO_8859_1.GetBytes(data.ToString()), RADFormatType.FormatType_1);
        }

        /// <summary>
        /// Creates a message from a RAD in bytes
        /// </summary>
        /// <param name="contentBytes">Content</param>
        /// <returns>Returns a <see cref="RobApiMessage"/></returns>
        public static RobApiMessage CreateFromRAD(byte[] contentBytes, RADFormatType formatType)
        {
            var message = new RawMessage();
            var rad = new RAD { Data = contentBytes, RADFormatType = formatType };
            // The cast to ushort wraps if the content is over 65531 bytes. For example, 10 bytes
            // of content gives RADLength 14.
            rad.RADLength = (ushort)(contentBytes.Length + 4);

            // FormatType_7 declares a 32-byte RAD header and uses the DIPC service. The writer
            // still emits only 4 header bytes for it.
            rad.RADHdrSize = (byte)(formatType == RADFormatType.FormatType_7 ? 32 : 4);
            message.Rads.Add(rad);
            // FillRAM must run after the RAD is added because it copies Rads.Count. FillRLM must
            // run after FillRAM because it sums both header sizes.
            message.FillRAM(RAMCauseOfTransmission.Cmd, 0, 0);
            //Setup service. Request = Request data, DIPC = database get descr, Event = subscribe read/write
            var service = formatType == RADFormatType.FormatType_7 ? RLMService.DIPC : RLMService.Request;
            message.FillRLM(service);
            return message;
        }

        /// <summary>
        /// Creates a message from a RAM header
        /// </summary>
        /// <param name="causeOfTransmission">RAM cause of transmission</param>
        /// <param name="control1">RAM control 1</param>
        /// <param name="control2">RAM control 2</param>
        /// <param name="rlmService">RLM service</param>
        /// <returns>Returns a <see cref="RobApiMessage"/></returns>
        public static RobApiMessage CreateFromRAM(RAMCauseOfTransmission causeOfTransmission, uint control1, uint control2, RLMService rlmService)
        {
            // This creates a message with no RADs, such as a keep-alive or control frame:
            // RAMNoOfRad is 0 and RLMLength is 12 + 12 + 1 = 25.
            var message = new RawMessage();
            message.FillRAM(causeOfTransmission, control1, control2);
            message.FillRLM(rlmService);
            return message;
        }
    }
}
