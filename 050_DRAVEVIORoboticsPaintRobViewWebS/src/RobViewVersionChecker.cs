/*
 * Asks a remote service for the latest release name and turns it into a System.Version or a
 * download address. Each call to GetDownloadURL, GetLatestAvailableVersionName or
 * GetLatestRobViewVersion makes a fresh request, with no caching. The version getters return null
 * or "N/A" when the request or parsing fails, while GetDownloadURL lets errors reach the caller.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.WebServices
{
    public class RobViewVersionChecker
    {

        private static RobViewVersionChecker m_current;
        private static DRAVEVIO.Robotics.Paint.RobView.WebServices.VersionNumber.Version m_versionService;

        public static RobViewVersionChecker Current
        {
            get
            {
                if (m_current == null)
                {
                    m_current = new RobViewVersionChecker();
                }
                return m_current;
            }
        }

        /// <summary>
        /// Because the constructor is public, Current is not the only way to get an instance. Each
        /// construction replaces the shared static version client.
        /// </summary>
        public RobViewVersionChecker()
        {
            
            m_versionService = new VersionNumber.Version();
        }

        public string GetDownloadURL()
        {
            // The raw name from the service, including any "v" or underscore suffix, goes into the
            // path without parsing.
            return "http://www.downloads.example/" + GetVersionName() + "/RobView5 Setup.msi";
        }

        public string GetLatestAvailableVersionName()
        {
            System.Version latestRobViewVersion = null;

            latestRobViewVersion = LatestRobViewVersion;
            if (latestRobViewVersion != null)
            {
                return latestRobViewVersion.ToString();
            }
            return "N/A";

        }

        public System.Version GetLatestRobViewVersion()
        {
            System.Version latestRobViewVersion = LatestRobViewVersion;
            return latestRobViewVersion;
        }

        private System.Version LatestRobViewVersion
        {
            get
            {
                try
                {
                    string version = GetVersionName();

                    return BuildVersion(version);


                }
                catch (System.Net.WebException wex)
                {
                    // Only a WebException with this exact message gets one retry. Any other
                    // WebException falls through to null without being logged.
                    if (wex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                    {
                        try
                        {
                            return BuildVersion(GetVersionName());
                        }
                        catch (Exception retryEx)
                        {
                            Logger.Internal.LogException(retryEx);
                        }
                    }
                }
                catch  (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
                return null;
            }
        }

        private static string GetVersionName()
        {
            WebServices.RobViewComVersion.RobViewService server = new RobViewComVersion.RobViewService();
            return server.GetLatestVersion();
        }

        private System.Version BuildVersion(string latestRobViewVersionString)
        {
            latestRobViewVersionString = latestRobViewVersionString.Replace("v", "");

            if (latestRobViewVersionString.IndexOf('_') > 0)
            {
                latestRobViewVersionString = latestRobViewVersionString.Substring(0, latestRobViewVersionString.IndexOf('_'));
            }

            if (latestRobViewVersionString != null && latestRobViewVersionString.Length > 0)
            {
                string[] parts = latestRobViewVersionString.Split('.');
                if (parts.Length == 4)
                {
                    return new System.Version(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]), Convert.ToInt32(parts[3]));
                }
                else if (parts.Length == 3)
                {
                    return new System.Version(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]), 0);
                }
            }

            return null;
        }


    }
}
