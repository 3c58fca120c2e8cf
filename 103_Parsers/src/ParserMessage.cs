/*
 * Pairs a message text with its Location. The Location is given directly or wrapped from the
 * location of an Irony LogMessage.
 */
using Irony;
using System;

namespace Parsers
{
    public class ParserMessage
    {
        Location _location;
        String _message;   

        /// <summary>
        /// Internal, so only this assembly converts Irony log entries into messages.
        /// </summary>
        internal ParserMessage(LogMessage item)
        {
            _message = item.Message;
            _location = new Location(item.Location);           
        }

        public ParserMessage(String message, Location location)
        {
            _message = message;
            _location = location;
        }

        public Location Location
        {
            get
            {
                return _location;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }
    }
}
