/*
 * Parses the description of one event-log message from an XML stream into five CompositeString
 * parts. Parse moves to the first Domain element. ReadDomain then scans forward for the Message
 * element whose number attribute equals the requested number. It reads the Title, Description,
 * Consequences, Causes and Actions children until that Message's end tag. A missing Domain or
 * Message throws FormatException; parts that are absent stay null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class EventLogDescriptor
    {
        CompositeString _description;
        CompositeString _title;
        CompositeString _consequences;
        CompositeString _causes;
        CompositeString _actions;
        internal CompositeString Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        internal CompositeString Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        internal CompositeString Consequences
        {
            get
            {
                return _consequences;
            }
            set
            {
                _consequences = value;
            }
        }

        internal CompositeString Causes
        {
            get
            {
                return _causes;
            }
            set
            {
                _causes = value;
            }
        }

        internal CompositeString Actions
        {
            get
            {
                return _actions;
            }
            set
            {
                _actions = value;
            }
        }

        /// <summary>
        /// The domain argument appears only in error messages; the document is not checked against
        /// it.
        /// </summary>
        public static EventLogDescriptor Parse(Stream stream, int domain, int number)
        {
            // With default settings, disposing the reader leaves the caller's stream open.
            using (XmlReader reader = XmlReader.Create(stream))
            {
                EventLogDescriptor desc = new EventLogDescriptor();
                if (reader.ReadToDescendant("Domain"))
                {
                    ReadDomain(reader, desc, domain, number);
                }
                else
                {
                    throw new FormatException(string.Format("Could not find 'Domain' element for event log domain {0}.", domain));
                }
                return desc;
            }
        }
        static void ReadDomain(XmlReader reader, EventLogDescriptor desc, int domain, int number)
        {
            // The number is formatted with the invariant culture and later compared ordinally. For
            // example, 20 matches number="20" but not "020".
            if (ReadToMessage(reader, number.ToString(CultureInfo.InvariantCulture)))
            {
                while (reader.Read())
                {
                    // Child names are matched case-sensitively and unknown elements are skipped,
                    // while the Message start tag itself was matched ignoring case.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "Title":
                                desc.Title = CompositeString.Parse(reader);
                                break;
                            case "Description":
                                desc.Description = CompositeString.Parse(reader);
                                break;
                            case "Consequences":
                                desc.Consequences = CompositeString.Parse(reader);
                                break;
                            case "Causes":
                                desc.Causes = CompositeString.Parse(reader);
                                break;
                            case "Actions":
                                desc.Actions = CompositeString.Parse(reader);
                                break;
                        }
                    }
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "Message"))
                    {
                        break;
                    }
                }
            }
            else
            {
                throw new FormatException(string.Format("Could not find 'Message' element for message number {0} in event log domain {1}.", number, domain));
            }
        }

        private static bool ReadToMessage(XmlReader reader, string number)
        {
            while (reader.Read())
            {
                // Scans the rest of the document from the current position for the first Message
                // with a matching number attribute.
                if ((reader.NodeType == XmlNodeType.Element) &&
                    string.Equals(reader.Name, "Message", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(reader.GetAttribute("number"), number, StringComparison.Ordinal))
                {
                    reader.MoveToElement();
                    return true;
                }
            }
            // False means the stream ended without a match.
            return false;
        }
    }
}
