/*
 * Holds logon data for a controller: user name, a local flag, an application name capped at 25
 * characters, the password in an encoded text form, and a NetworkCredential built from the clear
 * password. All constructors chain to the four-argument one, which encodes the password once at
 * construction. The three shared static instances follow DefaultApplication whenever it is set.
 */
using System;
using System.Net;

namespace RobotStudio.Services.RobApi
{
    public class RobCredentials
    {
        private static string _defaultApplication = "RobotStudio";

        /// <summary>
        /// Static initializers run in textual order, so _defaultApplication is already set when
        /// these instances read DefaultApplication.
        /// </summary>
        public static RobCredentials Default { get; } = new RobCredentials("Default User", "robotics");
        public static RobCredentials DefaultLocal { get; } = new RobCredentials("Default User", "robotics", true);
        public static RobCredentials AdminLocal { get; } = new RobCredentials("Admin", "robotics", true);

        private const int _maxApplicationLength = 25;
        private string _application;
        public RobCredentials(string userName, string password) : this(userName, password, false)
        {
        }
        public RobCredentials(string userName, string password, bool local) : this(userName, password, local, DefaultApplication)
        {
        }
        public RobCredentials(string userName, string password, bool local, string application)
        {
            UserName = userName;
            Application = application;
            EncodedPassword = EncodePassword(password);
            Local = local;
            NetworkCredentials = new NetworkCredential(userName, password);
        }

        public string UserName { get; private set; }

        public string Application 
        {
            get => _application;
            // Keeps at most the first 25 characters; a null application throws here.
            private set => _application = value.Substring(0, Math.Min(value.Length, _maxApplicationLength));
        }

        public static string DefaultApplication
        { 
            get => _defaultApplication;
            set 
            {
                _defaultApplication = value;
                // Only the three shared instances are updated; credentials created earlier with
                // the old default keep their application.
                Default.Application = value;
                DefaultLocal.Application = value;
                AdminLocal.Application = value;
            }
        }

        public bool Local { get; private set; }
        internal string EncodedPassword { get; private set; }

        internal NetworkCredential NetworkCredentials { get; private set; }

        // Encoded format: NN;ENCODED followed by the remaining clear characters.
        // Each character is shifted by 1, 2 or 3. Encoding stops at the first shifted
        // character outside the ranges 32-126 and 160-255; NN (00-99) is the number
        // of encoded characters.
        private string EncodePassword(string password)
        {
            // The limit keeps the count prefix within the two digits written by ToString("00"); a
            // null password throws here.
            if (password.Length > 99)
                throw new ArgumentException("Password length exceeded");

            int nExtendedCharacters = password.Length;
            // The trailing 0 is never read because the index is i % 3.
            int[] shift = new int[] { 1, 2, 3, 0 };
            char[] encChars = new char[password.Length];
            for (int i = 0; i < password.Length; ++i)
            {
                // Example: "abc" shifts by 1, 2, 3 to "bdf", all within 32-126, giving "03;bdf".
                // For "~x", '~' (126) + 1 = 127 lies outside both ranges, so encoding stops at 0
                // and the result is "00;~x".
                int encChar = (ushort)(password[i] + shift[i % 3]);
                encChars[i] = (char)encChar;
                if (encChar < 32 || encChar > 126)
                {
                    if (encChar < 160 || encChar > 255) 
                    {
                        nExtendedCharacters = i;
                        break;
                    }
                }
            }

            string enc = new string(encChars);
            // Only the first nExtendedCharacters entries of encChars are used; slots after the
            // break stay '\0' and are discarded.
            var encodedPassword = nExtendedCharacters.ToString("00") + ";" + enc.Substring(0, nExtendedCharacters);            
            if (nExtendedCharacters < password.Length)
                encodedPassword += password.Substring(nExtendedCharacters, password.Length - nExtendedCharacters);

            return encodedPassword;
        }

    }
}
