/*
 * Reads and writes a password-protected zip archive, using the Ionic.Zip library, that holds two
 * text entries: uas_users.xml and uas_groups.xml, both encoded as ISO-8859-1. Save encrypts both
 * entries with WinZip AES-256.
 */
using System.IO;
using Ionic.Zip;
using Encoding = System.Text.Encoding;

namespace RobotStudio.API.Internal
{
    public static class UasZipHelper
    {
        /// <summary>
        /// Returns false on any exception, such as an unreadable file, a missing entry or a wrong
        /// password. If the groups entry fails after users was read, users keeps its value while
        /// groups stays null.
        /// </summary>
        public static bool Load(string filePath, string password, out string users, out string groups)
        {
            users = groups = null;

            try
            {
                using (ZipFile zip = ZipFile.Read(filePath))
                {
                    using (MemoryStream memStr = new MemoryStream())
                    {
                        // Indexing a missing entry yields null, and the call on it throws into the
                        // catch, giving false.
                        zip["uas_users.xml"].ExtractWithPassword(memStr, password);
                        users = Encoding.GetEncoding("iso-8859-1").GetString(memStr.ToArray());
                    }
                    using (MemoryStream memStr = new MemoryStream())
                    {
                        zip["uas_groups.xml"].ExtractWithPassword(memStr, password);
                        groups = Encoding.GetEncoding("iso-8859-1").GetString(memStr.ToArray());
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static void Save(string users, string groups, string filePath, string password)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.Password = password;
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                Encoding enc = Encoding.GetEncoding("iso-8859-1");
                zip.AddEntry("uas_users.xml", users, enc);
                zip.AddEntry("uas_groups.xml", groups, enc);
                zip.Save(filePath);
            }
        }
    }
}
