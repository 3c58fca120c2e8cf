namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
	/// <summary>
	/// Every member of these enums is one byte on the wire, so a value must stay within 0 to 255
	/// and keep its number, or messages exchanged with the controller no longer match.
	/// </summary>
	public enum RADFormatType : byte
	{
		FormatType_1 = 1,
		FormatType_2 = 2,
		FormatType_3 = 3,
		FormatType_4 = 4,
		FormatType_5 = 5,
		FormatType_6 = 6,
		FormatType_7 = 7,
	}

	public enum RLMService : byte
	{
		Undefined = 0x00,   ///< Message received in wrong channel currently used for communication
		Request = 0x01,   ///< Message containing a request (from client to server)
		Response = 0x02,   ///< Message containing a response (from server to client)
		Send = 0x03,   ///< Message sending data/events in channels (bidirectional)
		AYA = 0x04,   ///< AYA-calls, both requests and responses 

		/// <summary>
		/// Values 0x05 to 0x08 follow the documented ones without a gap.
		/// </summary>
		Reserved = 0x05,
		Control = 0x06,
		DIPC = 0x07,
		BinEvent = 0x08
	}

	public enum RAMCauseOfTransmission : byte
	{//! Cause of transmission for binary events
		Undefinied = 0,         ///< Undefined - Error
		CyclicEvent = 0x01,         ///< Cyclic event
		SpontEvent = 0x02,         ///< Spontaneous event
		GI = 0x03,         ///< General Interrogation
		Cmd = 0x04,         ///< Command
		Response = 0x05,         ///< Response
		/// <summary>
		/// Value 0x06 is skipped, so AYA is 0x07 rather than the next number after Response.
		/// </summary>
		AYA = 0x07,
		Reconnected = 0x08,
	}


}
