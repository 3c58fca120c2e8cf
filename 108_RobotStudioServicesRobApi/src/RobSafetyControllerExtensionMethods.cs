using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
  public static class RobSafetyControllerExtensionMethods
  {
    /// <summary>
    /// Check whether the controller has SafeMove software installed and if so
    /// what version.
    /// </summary>
    public static async Task<SafeMoveLicense> GetSafeMoveLicense(this IRobSafetyController safetyCtrl)
    {
      // A null controller or connection reports NoSafeMove instead of throwing.
      var conn = safetyCtrl?.Connection;
      if (conn == null)
      {
        return SafeMoveLicense.NoSafeMove;
      }

      // Pro is checked before Basic, so a controller with both options reports Pro.
      if (await conn.Controller.IsOptionPresent("SAFEMOVEPRO").ConfigureAwait(false))
      {
        return SafeMoveLicense.Pro;
      }

      if (await conn.Controller.IsOptionPresent("SAFEMOVEBASIC").ConfigureAwait(false))
      {
        return SafeMoveLicense.Basic;
      }

      // SafeMove not installed, check for SafeMove safety fieldbus options.
      if (conn.CheckVersion(7, 1, 0)
        || await safetyCtrl.HasProfiSafe().ConfigureAwait(false)
        || await safetyCtrl.HasCIPSafety().ConfigureAwait(false))
      {
        return SafeMoveLicense.IOOnly;
      }

      // No match
      return SafeMoveLicense.NoSafeMove;
    }

    /// <summary>
    /// True if any of three ProfiSafe option ids is present; each further query runs only while
    /// none has been found.
    /// </summary>
    public static async Task<bool> HasProfiSafe(this IRobSafetyController safetyCtrl)
    {
      // There's no function in the API for determining if the safety controller
      // has a specific safety fieldbus option. As a workaround we'll check 
      // option ids.
      var hasProfiSafe = await safetyCtrl.Connection.Controller.IsOptionPresent("PROFISAFEFD")
        .ConfigureAwait(false);
      if (!hasProfiSafe)
      {
        hasProfiSafe = await safetyCtrl.Connection.Controller.IsOptionPresent("PROFISAFEFH")
          .ConfigureAwait(false);
      }
      if (!hasProfiSafe)
      {
        hasProfiSafe = await safetyCtrl.Connection.Controller.IsOptionPresent("PSFHCI502")
         .ConfigureAwait(false);
      }
      return hasProfiSafe;
    }

    /// <summary>
    /// Unlike GetSafeMoveLicense, this and HasProfiSafe do not check for a null connection.
    /// </summary>
    public static Task<bool> HasCIPSafety(this IRobSafetyController safetyCtrl)
    {
      return safetyCtrl.Connection.Controller.IsOptionPresent("CIPADAPTER");
    }

    public static async Task<string> GetSafetyControllerImageVersion(this IRobSafetyController safetyCtrl)
    {
      var conn = safetyCtrl.Connection;
      var controllerVersion = await conn.Controller.GetVersionInfo().ConfigureAwait(false);

      // Compensates for existing systems not having the scimageversion file.
      if (controllerVersion.Major == 6 && controllerVersion.Minor == 3 && controllerVersion.Revision == 0)
      {
        return "1.0";
      }

      // Hardcode the location of the safety controller config folders.
      //
      // Existing systems uses: /HOME/internal/options/sc/
      // Systems with RequestFileService support uses "OPTIONS/SC/"
      var safetyBasepath = await GetSafetyConfigurationBasePath(safetyCtrl).ConfigureAwait(false);
      var imageVersionPath = safetyBasepath + "scimageversion";

      if (await conn.FileTransfer.FileExists(imageVersionPath).ConfigureAwait(false))
      {
        var contents = await conn.FileTransfer.GetText(imageVersionPath).ConfigureAwait(false);
        // Takes the first version-like match, e.g. "1.2.03" from surrounding text; minor and
        // revision may have one or two digits.
        var r = new Regex(@"\d+\.\d\d?\.\d\d?", RegexOptions.CultureInvariant);
        var match = r.Match(contents);
        if (match.Success)
        {
          return match.Value;
        }
      }

      // A missing file or no match falls back to "1.0".
      return "1.0";
    }

    public static async Task<string> GetSafetyConfigurationBasePath(this IRobSafetyController safetyCtrl)
    {
      // Only a virtual-root connection to an RC controller uses the relative path; all others ask
      // the controller for INTERNAL.
      if (safetyCtrl.Connection.VirtualRoot
        && safetyCtrl.Connection.ControllerInfo.Type == RobCtrlType.RC)
      {
        return "OPTIONS/SC/";
      }

      var internalPath = await safetyCtrl.Connection.Controller
        .GetEnvironmentVariable("INTERNAL").ConfigureAwait(false);
      // The path always ends in a slash so a file name can be appended directly.
      return internalPath + "/options/sc/";
    }
  }
}
