/*
 * Per-connection entry point for localized controller texts. The constructor sets up four Lazy
 * loaders, so each text set is loaded on first access and the same task is returned after that.
 * LoadFile builds a language-specific path, tries an optional extension text source before the
 * controller, and falls back to English. GetText reads through the internal file transfer and
 * repeats the read through the regular file transfer when the internal one answers 401
 * Unauthorized.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained
{
    public class RobLocalizedTexts
    {
        /// <summary>
        /// Static, so it affects every connection, but only before an instance has cached its
        /// language.
        /// </summary>
        public static bool UseControllerLanguage { get; set; }

        internal RobControllerConnection Connection { get; private set; }

        internal RobLocalizedTexts(RobControllerConnection conn)
        {
            this.Connection = conn;

            // The extension may be absent; LoadFile checks for null before each use.
            _additionalTextSource = conn.GetExtension<IRobRetainedLocalizedTextSource>();
            _uasTexts = new Lazy<Task<RobUasTexts>>(() => RobUasTexts.Load(this));
            _elogTexts = new Lazy<Task<RobElogTexts>>(() => RobElogTexts.Load(this));
            _cfgRules = new Lazy<Task<RobCfgRules>>(() => RobCfgRules.Load(this));
            _rapidTexts = new Lazy<Task<RobRapidTexts>>(() => RobRapidTexts.Load(this));
        }

        /// <summary>
        /// Waits at most 5 seconds for the retained state to finish updating; on timeout it still
        /// reads the current flag instead of failing.
        /// </summary>
        internal async Task<bool> CheckInternalFileAccess()
        {
            await Task.WhenAny(Connection.GetRetained().State.Updating, Task.Delay(5000)).ConfigureAwait(false);
            return Connection.GetRetained().State.HasInternalFileAccess;
        }

        public Task<RobUasTexts> UasTexts { get { return _uasTexts.Value; } }

        public Task<RobElogTexts> ElogTexts { get { return _elogTexts.Value; } }

        public Task<RobCfgRules> CfgRules { get { return _cfgRules.Value; } }

        public Task<RobRapidTexts> RapidTexts { get { return _rapidTexts.Value; } }

        /// <summary>
        /// Path example: prePath "a/", language "de" and postPath "x.xml" or "/x.xml" both give
        /// "a/de/x.xml". Without appendLanguage a failed read ends in FileNotFoundException. With
        /// it, offline and throwIfNotConnected false, the result can be null.
        /// </summary>
        public async Task<string> LoadFile(string prePath, string postPath, bool appendLanguage = true, bool throwIfNotConnected = true)
        {
            // Get the language once
            if (appendLanguage && _language == null)
            {
                // A failed controller query is logged and falls through to the UI culture below.
                if (UseControllerLanguage && Connection.IsConnected)
                {
                    try
                    {
                        var language = await Connection.Configuration.GetAttributeValue("SYS", "LOCALIZATION", "Language", "Value").ConfigureAwait(false);
                        _language = language;
                    }
                    catch (Exception ex)
                    {
                        RobHostServices.OnInternalException(ex, true);
                    }
                }

                if (_language == null)
                {
                    // The cached language stays for this instance's lifetime, so a UI-culture
                    // fallback chosen while offline is kept after connecting.
                    _language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                }
            }

            if (_additionalTextSource != null)
            {
                var text = await _additionalTextSource.Load(prePath, postPath, appendLanguage ? _language : null).ConfigureAwait(false);
                if (text != null)
                {
                    return text;
                }
            }

            string fileName = null;
            // With throwIfNotConnected true the read is tried even offline; errors other than the
            // three caught below propagate.
            if (Connection.IsConnected || throwIfNotConnected)
            {
                try
                {
                    bool checkExists = false;
                    if (appendLanguage)
                    {
                        // Non-English files are checked first, so a missing translation returns
                        // null here and reaches the English fallback instead of throwing.
                        checkExists = !string.Equals(_language, "en", StringComparison.OrdinalIgnoreCase);
                        fileName = prePath + _language + (postPath.StartsWith("/") ? postPath : "/" + postPath);
                    }
                    else
                    {
                        fileName = prePath + postPath;
                    }

                    var text = await GetText(fileName, checkExists).ConfigureAwait(false);
                    if (text != null)
                    {
                        return text;
                    }
                }
                catch (DirectoryNotFoundException) { }
                catch (FileNotFoundException) { }
                catch (WebException) { }
            }
            // With no language in the path there is no English variant to fall back to.
            if (!appendLanguage)
            {
                throw new FileNotFoundException();
            }

            // Try English if the language specific doesn't exist
            if (_additionalTextSource != null)
            {
                var text = await _additionalTextSource.Load(prePath, postPath, "en").ConfigureAwait(false);
                if (text != null)
                {
                    return text;
                }
            }

            if (Connection.IsConnected || throwIfNotConnected)
            {
                fileName = prePath + "en" + (postPath.StartsWith("/") ? postPath : "/" + postPath);
                // The English read has no existence check, so its errors reach the caller.
                return await GetText(fileName).ConfigureAwait(false);
            }
            return null;
        }

        /// <summary>
        /// With checkExists, a missing file returns null instead of throwing.
        /// </summary>
        internal async Task<string> GetText(string fileName, bool checkExists = false)
        {
            try
            {
                if (checkExists)
                {
                    if (!await Connection.InternalFileTransfer.FileExists(fileName).ConfigureAwait(false))
                    {
                        return null;
                    }
                }
                return await Connection.InternalFileTransfer.GetText(fileName, Encoding.UTF8).ConfigureAwait(false);
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Reached only on 401 from the internal transfer; the existence check and the read
                // are repeated on the regular file transfer.
                if (checkExists)
                {
                    if (!await Connection.FileTransfer.FileExists(fileName).ConfigureAwait(false))
                    {
                        return null;
                    }
                }
                return await Connection.FileTransfer.GetText(fileName, Encoding.UTF8).ConfigureAwait(false);
            }
        }

        private IRobRetainedLocalizedTextSource _additionalTextSource;
        private Lazy<Task<RobUasTexts>> _uasTexts;
        private Lazy<Task<RobElogTexts>> _elogTexts;
        private Lazy<Task<RobCfgRules>> _cfgRules;
        private Lazy<Task<RobRapidTexts>> _rapidTexts;

        /// <summary>
        /// Null until the first LoadFile call with appendLanguage.
        /// </summary>
        private string _language;
    }
}
