/*
 * Looks up one message's texts in an XML text document and holds them as five composite strings:
 * title, description, consequences, causes and actions. Parse wraps the stream in a reader and
 * requires a Domain element. ReadDomain then calls ReadToMessage to skip forward to the Message
 * element whose number attribute matches. It fills each field from the child elements it meets
 * until that message's end tag. Fields with no matching child element stay null.
 */
using System;
using System.Xml;
using System.IO;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class EventLogDescriptor
    {
        private CompositeString _description;
        private CompositeString _title;
        private CompositeString _consequences;
        private CompositeString _causes;
        private CompositeString _actions;

        public static EventLogDescriptor Parse(Stream stream, int domain, int number)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            // With no resolver, the reader does not fetch external resources such as DTDs or
            // entities named in the document.
            reader.XmlResolver = null;
            EventLogDescriptor descriptor = new EventLogDescriptor();

            // A stream without a Domain element is rejected with FormatException; otherwise
            // reading continues forward from that element.
            if (reader.ReadToDescendant("Domain"))
            {
                ReadDomain(reader, descriptor, number);
                return descriptor;
            }
            else
                throw new FormatException();
        }

        public EventLogDescriptor() { }

        internal CompositeString Description
        {
            get { return _description; }
            set { _description = value; }
        }

        internal CompositeString Title
        {
            get { return _title; }
            set { _title = value; }
        }

        internal CompositeString Consequences
        {
            get { return _consequences; }
            set { _consequences = value; }
        }

        internal CompositeString Causes
        {
            get { return _causes; }
            set { _causes = value; }
        }

        internal CompositeString Actions
        {
            get { return _actions; }
            set { _actions = value; }
        }

        private static void ReadDomain(XmlTextReader reader, EventLogDescriptor desc, int number)
        {
            // The number is formatted with the invariant culture so its text does not depend on
            // the current culture; when no matching message is found this throws FormatException.
            if (ReadToMessage(reader, number.ToString(CultureInfo.InvariantCulture)))
            {
                while (reader.Read())
                {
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

                    // Element names in the switch are matched case-sensitively, and reading stops
                    // at the first Message end tag; if the document ends first, the loop exits and
                    // the fields read so far are kept.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Message")
                        return;
                }
            }
            else throw new FormatException();
        }

        private static bool ReadToMessage(XmlTextReader reader, string number)
        {
            while (reader.Read())
            {
                // The element name is compared ignoring case, but the number attribute must match
                // exactly; a Message with no number attribute compares as null and never matches a
                // non-null number.
                if (reader.NodeType == XmlNodeType.Element && String.Compare(reader.Name, "Message", true) == 0 && String.Compare(reader.GetAttribute("number"), number) == 0)
                {
                    reader.MoveToElement();
                    return true;
                }
            }

            return false;
        }
    }
}
