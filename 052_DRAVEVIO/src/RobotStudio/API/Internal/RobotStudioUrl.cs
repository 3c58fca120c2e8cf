/*
 * Holds the links the application uses, keyed by short names, and serves each through a read-only
 * property. The constructor first fills built-in defaults and then calls Update, which layers
 * three sources in order: link entries from a cached XML file, a background download that
 * refreshes that cache, and "Url."-prefixed application settings. Because the settings are applied
 * last, they override both defaults and cached links. A link downloaded in the background reaches
 * this dictionary only when a later instance reads the refreshed cache file. Every property getter
 * indexes the dictionary, so an unknown name would throw.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using DRAVEVIO.Robotics.RobotStudio;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;

namespace RobotStudio.API.Internal
{
  [ExcludeFromCodeCoverage]
  public class RobotStudioUrl
  {
    /// <summary>
    /// Services base address, picked once from the build tag; it is also the host used to download
    /// the link file.
    /// </summary>
    private string _servicesUrl;
    /// <summary>
    /// Link name to address; the defaults below are overwritten by cache entries and then by
    /// configuration settings.
    /// </summary>
    private Dictionary<string, string> _urls = new Dictionary<string, string>();

    internal RobotStudioUrl()
    {
      var ps = ApiConfiguration.BuildTag == "Production" ? "https://services.vendor.example" : "http://services-dev.vendor.example";
      _servicesUrl = ps;
      _urls.Add("rss", "http://blog.vendor.example/feed?category=robotics");
      _urls.Add("dravevioCommunity", "http://www.vendor.example/roboticssoftware");
      _urls.Add("robotAppsApi", "https://apps.vendor.example/api/1.0/documents?apikey=YOUR_API_KEY");
      _urls.Add("robotAppsWeb", "https://apps.vendor.example");
      _urls.Add("devCenter", "http://developercenter.vendor.example");
      _urls.Add("manualActivation", "http://manualactivation.vendor.example");
      _urls.Add("activationService", "http://srv.softwarepotential.com/SLMServerWS/ActivationWS.svc");
      _urls.Add("internalLicense", "https://internal-licensing.vendor.example/InternalActivationCodeWeb");
      _urls.Add("downloadDirectX", "http://www.microsoft.com/downloads/details.aspx?familyid=2DA43D38-DB71-4C1B-BC6A-9B6652CD92A3");
      _urls.Add("gfxDriverAmd", "http://support.amd.com/us/gpudownload/Pages/index.aspx");
      _urls.Add("gfxDriverNvidia", "http://www.nvidia.com/Download/index.aspx");
      _urls.Add("gfxDriverIntel", "http://www.intel.com/support/graphics/detect.htm");
      _urls.Add("gfxDriverSearch", "http://google.com/search?q={0}+driver");
      _urls.Add("legacyRobotWare", "http://cdn.vendor.example/distributionpackages/LegacyRobotWare/RobotWare.5.15.08.zip");
      _urls.Add("robotWareLicenseConverter", "http://converter.vendor.example/api/");
      _urls.Add("onlineTutorials", "http://www.vendor.example/products/tutorials");
      _urls.Add("documentationOnline", "http://services.vendor.example/redirect/rwdoc");

      // Any failure in Update is logged, so construction still succeeds with whatever links were
      // set up to that point.
      try
      {
        Update();
      }
      catch (Exception ex)
      {
        ApplicationLogger.LogException(ex);
      }
    }

    private void Update()
    {
      var curVer = Assembly.GetExecutingAssembly().GetName().Version;
      // The cache file name includes the executing assembly version, so each version keeps its own
      // cache file.
      var urlFile = Path.Combine(ApiConfiguration.LocalAppDataDirectory, string.Format("RobotStudioUrls-{0}.xml", curVer));

      // Check if our URL file is still valid
      // If not, fetch a new one
      var isOutdated = true;
      try
      {
        if (File.Exists(urlFile))
        {
          // The cache counts as fresh for 24 hours after its last write: a file written 10 hours
          // ago suppresses the download, while one written 30 hours ago triggers it. Either way
          // the file's contents are still read.
          var fileDateUtc = File.GetLastWriteTimeUtc(urlFile);
          if (DateTime.UtcNow < fileDateUtc.AddHours(24))
            isOutdated = false;

          // read files
          var buildDate = ApiConfiguration.BuildDateUtc;
          var doc = XDocument.Load(urlFile);
          foreach (var elem in doc.Root.Elements("Link"))
          {
            var ts = elem.Element("TimeStamp");
            if (ts == null)
              continue;

            // Format "u" is the invariant universal sortable pattern. A timestamp that doesn't
            // match throws, which jumps to the catch below and skips the remaining links.
            var date = DateTime.ParseExact(ts.Value, "u", System.Globalization.CultureInfo.InvariantCulture);

            // only update links newer than build date
            if (buildDate > date)
              continue;

            var nm = elem.Element("Name");
            var url = elem.Element("Url");
            if (nm != null && url != null)
              _urls[nm.Value] = url.Value;
          }
        }
      }
      catch (Exception ex)
      {
        ApplicationLogger.LogException(ex);
      }

      // fetch from server (only if internet connectivity is available)
      if (isOutdated && WebHelper.HasInternetConnectivity)
      {
        // Runs without being awaited, so construction doesn't wait for the network.
        Task.Factory.StartNew(() => 
        {
          try
          {
            var req = (HttpWebRequest)WebRequest.Create(string.Format("{0}/Product/Links/RobotStudio?clientVersion={1}", _servicesUrl, curVer));
            var defaultWebProxy = WebRequest.GetSystemWebProxy();
            defaultWebProxy.Credentials = CredentialCache.DefaultCredentials;

            req.Proxy = defaultWebProxy;
            using (var sr = new StreamReader(req.GetResponse().GetResponseStream()))
            {
              var res = sr.ReadToEnd();
              // Parsing before writing keeps a response that is not well-formed XML out of the
              // cache, because the parse throws and the write is skipped.
              XDocument.Parse(res);
              File.WriteAllText(urlFile, res);
            }
          }
          catch (WebException ex)
          {
            // Of the web errors, only the two proxy failures are logged. Other WebException
            // statuses end the download without a log entry.
            if (ex.Status == WebExceptionStatus.ProxyNameResolutionFailure || ex.Status == WebExceptionStatus.RequestProhibitedByProxy)
              ApplicationLogger.LogException(ex);
          }
          catch (Exception ex)
          {
            ApplicationLogger.LogException(ex);
          }
        });
      }

      // find out if there are URL-entries in the config-file
      try
      {
        var keys = ConfigurationManager.AppSettings.AllKeys.Where(k => k.StartsWith("Url.", StringComparison.InvariantCultureIgnoreCase));
        foreach (var key in keys)
        {
          Trace.WriteLine(string.Format("WebHelper: URL-key '{0}' = {1}", key, _urls[key.Substring(4)]));
          // The setting name minus its four-character prefix selects the link: "Url.rss" updates
          // "rss". The prefix match ignores case, but the remaining dictionary key is matched
          // exactly.
          _urls[key.Substring(4)] = ConfigurationManager.AppSettings[key];
        }
      }
      catch (Exception ex)
      {
        // Unlike the other failures here, a configuration error is logged with a dialog shown.
        ApplicationLogger.LogException(ex, showDialog: true);
      }
    }

    /// <summary>
    /// Returns the base address chosen in the constructor. It is not part of the link dictionary,
    /// so cache files and "Url." settings cannot change it.
    /// </summary>
    public string Services
    {
      get
      {
        return _servicesUrl;
      }
    }

    public string Rss
    {
      get
      {
        return _urls["rss"];
      }
    }

    public string DRAVEVIOCommunity
    {
      get
      {
        return _urls["dravevioCommunity"];
      }
    }

    public string RobotAppsApi
    {
      get { return _urls["robotAppsApi"]; }
    }

    public string RobotAppsWeb
    {
      get { return _urls["robotAppsWeb"]; }
    }
    public string DevCenter
    {
      get { return _urls["devCenter"]; }
    }

    public string ManualActivation
    {
      get { return _urls["manualActivation"]; }
    }

    public string ActivationService
    {
      get
      {
        return _urls["activationService"];
      }
    }

    public string DownloadDirectX
    {
      get
      {
        return _urls["downloadDirectX"];
      }
    }

    public string GfxDriverAmd
    {
      get
      {
        return _urls["gfxDriverAmd"];
      }
    }

    public string GfxDriverNvidia
    {
      get
      {
        return _urls["gfxDriverNvidia"];
      }
    }

    public string GfxDriverIntel
    {
      get
      {
        return _urls["gfxDriverIntel"];
      }
    }

    public string GfxDriverSearch
    {
      get
      {
        return _urls["gfxDriverSearch"];
      }
    }

    public string InternalLicense
    {
      get
      {
        return _urls["internalLicense"];
      }
    }

    public string LegacyRobotWare
    {
      get
      {
        return _urls["legacyRobotWare"];
      }
    }

    public string RobotWareLicenseConverter
    {
      get
      {
        return _urls["robotWareLicenseConverter"];
      }
    }
    
    public string OnlineTutorials
    {
      get
      {
        return _urls["onlineTutorials"];
      }
    }

    public string DocumentationOnline
    {
      // Like every link property, this reads the dictionary on each call, so it reflects whatever
      // value Update stored.
      get { return _urls["documentationOnline"]; }
    }
  }
}
