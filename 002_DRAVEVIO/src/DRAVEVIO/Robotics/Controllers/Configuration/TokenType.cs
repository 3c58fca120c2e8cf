using System;


namespace DRAVEVIO.Robotics.Controllers.Configuration
{
	/// <summary>
	/// Supported token types
	/// </summary>
    [Flags]
	public enum TokenType
	{
        /// <summary>
        /// Indicates a token of unknkow type.
        /// </summary>
		Unknown = 0x01,
        /// <summary>
        /// Indicates a token of separator type.
        /// </summary>
		Separator = 0x04,
        /// <summary>
        /// Indicates a token of comment type.
        /// </summary>
		Comment = 0x08,
        /// <summary>
        /// Indicates a token of text type.
        /// </summary>
		Text = 0x10,
        /// <summary>
        /// Indicates end of stream tokens.
        /// </summary>
		EndOfStream = 0x20,
        /// <summary>
        /// Indicates a token that spans more than one line.
        /// </summary>
		Continue = 0x40,
        /// <summary>
        /// Used to indicate the end of line.
        /// </summary>
        LineFeed = 128
	}
}
