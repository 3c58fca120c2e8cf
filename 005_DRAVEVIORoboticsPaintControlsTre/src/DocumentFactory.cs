/*
 * Writes an object to an XML file and reads one back with XmlSerializer, building the serializer
 * from the type the caller passes. Any failure in either direction is rethrown as a general
 * Exception that wraps the original. The file is closed in a finally block whether or not the
 * operation succeeded.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class DocumentFactory
    {


        /// <summary>
        /// The type must be one XmlSerializer can handle and must match the runtime type of
        /// document. StreamWriter replaces any existing file at fullPath.
        /// </summary>
        public static void SaveAsXml(string fullPath, Type type, Object document)
        {
            TextWriter writer = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(type);

                writer = new StreamWriter(fullPath);

                serializer.Serialize(writer, document);

            }
            catch (Exception ex)
            {
                throw new Exception("A error occured while trying to serialize AnalogDocument",ex);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// FileMode.Open requires the file to exist already. If the type is not Document or a
        /// subclass of it, the cast fails and that error is wrapped like the others.
        /// </summary>
        public static Document LoadFromXml(string fullPath, Type type)
        {
            FileStream f = null;
            try
            {


                XmlSerializer serializer = new XmlSerializer(type);

                f = new FileStream(fullPath, FileMode.Open);

                Document result = (Document)serializer.Deserialize(f);

                // The object is fully deserialized before the finally block closes the stream, so
                // returning here is unaffected by the close.
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("A error occured while trying to Deserialize AnalogDocument", ex);
            }
            finally
            {
               if (f != null)
                   f.Close();
            }
        }

    }
}
