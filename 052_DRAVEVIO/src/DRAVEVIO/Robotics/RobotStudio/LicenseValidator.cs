/*
 * Wraps a licensing runtime behind static members. Initialize picks or creates the runtime and
 * runs a startup check that sets _anyValidLicense and records _lastError. Shutdown releases held
 * feature locks and closes the session. Queries such as GetLicenseInformation, GetLicenseState and
 * GetInstalledLicenses read a lazily built list of installed licenses plus floating entries,
 * ranked by CompareLicenses. Installing, uninstalling, acquiring, releasing and updating floating
 * licenses all clear that cache, so the next read rebuilds it. Most calls report failure by
 * returning false and leaving text for GetLastError, and Initialize must run first or CheckInit
 * throws.
 */
using System;
using DRAVEVIO.Robotics.RobotStudio;
using Microsoft.Licensing;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using RobotStudio.API.Internal;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Every member is static and all callers share one set of fields, so the instance constructor
	/// below is never needed.
	/// </summary>
	public sealed class LicenseValidator
	{
		/// <summary>
		/// Set at the end of Initialize even when the startup check threw, and cleared by Shutdown;
		/// it also gates creation of the Distributor.
		/// </summary>
		static bool _initialized;
		/// <summary>
		/// Null before Initialize and after Shutdown. Initialize returns early while it is set, so
		/// repeated calls do nothing until Shutdown runs.
		/// </summary>
		static ISLMRuntime _slm;
		/// <summary>
		/// Locks taken with AllowRelease, keyed by feature name. Only the first lock per name is
		/// stored, and Shutdown releases every stored one.
		/// </summary>
		static Dictionary<string, IFeatureLock> _allowReleaseLicenses;

		//	this properties is no longer supported
		[Obsolete("No longer supported")]
		public static LicenseRuntime Runtime
		{
			get
			{
				return LicenseRuntime.SLP;
			}
		}

		public static string CurrentVersion
		{
			get
			{
				// Used as the product version when opening the session and listing licenses, and
				// checked by the obsolete version-taking overloads.
				return "5.x";
			}
		}

		public static bool Initialized
		{
			get
			{
				return _initialized;
			}
		}

		//	constructor has been made invalid
		public LicenseValidator()
		{
			throw new InvalidOperationException();
		}

		//	this method performs the actual initialization of the component
		public static void Initialize()
		{
			if (_slm != null)
				return;

			//	initialize Licensinging installer
			try
			{
				// A failed installer check is only logged; initialization carries on with the
				// runtime lookup.
				using (LicenseInstaller inst = new LicenseInstaller())
				{
					inst.VerifyInstalled();
				}
			}
			catch (Exception ex)
			{
				Logger.AddMessage(new ExceptionLogMessage("Licensing install issue", ex));
			}

			//	if no build tag is set, we use non-development slm-runtime
			if (ApiConfiguration.BuildTag == null)
			{
				try
				{
					// With no build tag, a failure here is swallowed and the fallback below is
					// used instead.
					_slm = SLMRuntimeFactory.CachedForProtectedAssembly(Assembly.GetExecutingAssembly());
				}
				catch {}
			}
			//  if build tag is set to developer there should
			//  not be a license at all for this assembly
			else if (ApiConfiguration.BuildTag != "Developer")
			{
				// Any tag other than Developer takes the same route, but a failure here propagates
				// out of Initialize.
				_slm = SLMRuntimeFactory.CachedForProtectedAssembly(Assembly.GetExecutingAssembly());
			}
			// Reached with null for Developer builds or after a failed lookup; the fallback
			// runtime is built from _guid.
			if (_slm == null)
			{
				_slm = new SLMRuntime(_guid);
			}

			_allowReleaseLicenses = new Dictionary<string, IFeatureLock>();

			Exception exInit = null;
			try
			{
				// The result decides IsValidLicenseAvailable for every feature and whether edition
				// setup runs below. If this throws, the flag keeps its previous value.
				_anyValidLicense = AcquireExecute();
			}
			catch (Exception e)
			{
				exInit = e;
				_lastError = e.Message;

				//	the slm-runtime appends the error message with the license guid,
				//	which is not very useful for us since it is always RobotStudio,
				//	so we strip it to avoid user confusion
				Guid dummy;
				// A message that starts with a 36-character hyphenated GUID followed by " License
				// expired" becomes "License expired". Shorter messages, or ones whose first 36
				// characters do not parse as a GUID, are kept whole.
				if (_lastError.Length >= 36 && Guid.TryParse(_lastError.Substring(0, 36), out dummy))
				{
					_lastError = _lastError.Substring(36).Trim();
				}
			}

			//	set initialized flag if constructor succeeded
			_initialized = true;

			// Edition setup and the log entry happen only when this app setting is non-empty.
			// Otherwise a failed check is visible only through GetLastError.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["Slps.Distributor.Service.BaseUri"]))
			{
				if (_anyValidLicense)
				{
					try
					{
						// Each edition call has its own try, so a failure in the first does not
						// skip the second. Failures in either are ignored.
						InitSchoolEdition();
					}
					catch
					{
					}
					try
					{
						InitPartnerEdition();
					}
					catch
					{
					}
				}
				else
				{
					// exInit is null here if AcquireExecute returned false without throwing.
					Logger.AddMessage(new ExceptionLogMessage(global::RobotStudio.Resources.Strings.NetworkLicenseNotAvailable, exInit));
				}
			}
		}

		public static void Shutdown()
		{
			// Does nothing if Initialize never ran or Shutdown already ran.
			if (_slm == null)
				return;

			try
			{
				// Each stored lock is released once, whatever its remaining count.
				foreach (var fl in _allowReleaseLicenses.Values)
				{
					fl.Release();
				}
				_allowReleaseLicenses.Clear();

				// Remaining features are unlocked before the session closes. Any exception is
				// swallowed, so _slm and _initialized are reset regardless.
				if (_slm.Session != null)
				{
					_slm.Session.UnlockAllFeatures();
					_slm.CloseSession();
				}
			}
			catch (Exception)
			{
			}
			_slm = null;
			_initialized = false;
		}

		[Obsolete()]
		public static LicenseInformation GetLicenseInformation(string feature, string version)
		{
			// The bool result is dropped, so an unknown feature yields an empty LicenseInformation
			// instead of an error.
			if (version != CurrentVersion)
				throw new InvalidOperationException("Wrong product version");

			LicenseInformation info;
			GetLicenseInformation(feature, out info);
			return info;
		}

		public static bool GetLicenseInformation(string feature, out LicenseInformation licenseInformation)
		{
			// Filters the cached list, which holds installed licenses followed by floating
			// entries.
			var licenses = GetLicenseInformationList().Where(li => li.Features.Contains(feature)).ToList();

			if (licenses.Count == 0)
			{
				// Falls back to the mapped name; the recursive call then sets _lastError and the
				// out value.
				if (_mappedFeatures.ContainsKey(feature))
				{
					return GetLicenseInformation(_mappedFeatures[feature], out licenseInformation);
				}

				_lastError = global::RobotStudio.Resources.Strings.LicenseFeatureNotFound;
				licenseInformation = new LicenseInformation();
				return false;
			}

			// Ranks the matches so index 0 is the best one by CompareLicenses.
			licenses.Sort(CompareLicenses);

			licenseInformation = licenses[0];
			_lastError = "OK";
			return true;
		}

		public static string GetLicenseState(string feature)
		{
			string licenseState;

			// Only found features are cached. An unknown feature returns an empty string and is
			// looked up again on every call until the cache is invalidated.
			if (!_cachedFeatureState.TryGetValue(feature, out licenseState))
			{
				LicenseInformation licenseInfo;

				if (!LicenseValidator.GetLicenseInformation(feature, out licenseInfo))
				{
					return string.Empty;
				}
				licenseState = licenseInfo.State;
				_cachedFeatureState[feature] = licenseState;
			}
			return licenseState;

		}

		public static bool IsValidLicenseAvailable(String feature)
		{
			// Both the startup check and the exact state text "Valid" are required. IdMismatch
			// shows resource text instead, and a FeatureLevel setting forces "Disabled", so both
			// fail this test.
			if (_anyValidLicense && GetLicenseState(feature) == "Valid")
			{
				return true;
			}
			return false;
		}


		//	returns informations about all installed licenses
		public static ReadOnlyCollection<LicenseInformation> GetInstalledLicenses()
		{
			// Sorting a copy leaves the cached list in its original order.
			var licenses = GetLicenseInformationList().ToList();

			licenses.Sort(CompareLicenses);

			return new ReadOnlyCollection<LicenseInformation>(licenses);
		}

		//	imports a new license file
		public static bool InstallLicense(byte[] licenseKey, out LicenseInformation licenseInformation)
		{
			return InstallLicense(licenseKey, out licenseInformation, false);
		}

		public static bool InstallLicense(byte[] licenseKey, out LicenseInformation licenseInformation, Boolean checkOverwrite)
		{
			// Throws rather than returning false when uninitialized. The cache is cleared before
			// the try, so a failed install also forces a rebuild.
			CheckInit();
			InvalidateCachedLicenseInformation();
			try
			{
				ILicense license = _slm.Licenses.OpenLicense(licenseKey);
				// With checkOverwrite set, a floating license is refused if a valid standalone
				// license exists for the same product name and version.
				if (checkOverwrite)
				{
					if (license.LicenseLevel == LicenseLevel.Floating)
					{
						if (_slm.Licenses.GetLicenses(license.ProductName, license.ProductVersion).Any(l => l.LicenseLevel == LicenseLevel.Standalone && l.State == LicenseState.Valid))
						{
							_lastError = "Not allowed to overwrite non-commercial license";
							licenseInformation = new LicenseInformation();
							return false;
						}
					}
				}
				_slm.Licenses.InstallLicense(license);
				GetLicenseInformation(license, out licenseInformation);
				_lastError = "OK";
				return true;
			}
			catch (Exception e)
			{
				_lastError = e.Message;
				// An exception with an empty message is reported with a resource string instead.
				if (String.IsNullOrEmpty(_lastError))
				{
					_lastError = global::RobotStudio.Resources.Strings.LicenseFailedToRead;
				}
				licenseInformation = new LicenseInformation();
				return false;
			}
		}

		//	uninstall a license file
		public static bool UninstallLicense(string activationKey)
		{
			CheckInit();
			InvalidateCachedLicenseInformation();
			try
			{
				// A missing key ends up in the catch below, leaving "License not found" in
				// _lastError.
				ILicense lic = _slm.Licenses.GetLicense(activationKey);

				if (lic == null)
				{
					throw new Exception("License not found");
				}
				lic.Uninstall();

				_lastError = "OK";
				return true;
			}
			catch (Exception e)
			{
				_lastError = e.Message;
				if (String.IsNullOrEmpty(_lastError))
				{
					_lastError = global::RobotStudio.Resources.Strings.LicenseFailedToRead;
				}
				return false;
			}
		}

		//	acquires a named feature/option tied 
		//	to an installed license
		//	(the keep option holds the license until
		//	the application shuts down)
		[Obsolete("Starting with RobotStudio 5.14 the license key is version independent. Use AcquireLicense(string feature, LicenseHoldType hold) instead.")]
		public static bool AcquireLicense(string feature, string version, bool keep)
		{
			if (version != CurrentVersion)
				throw new InvalidOperationException("Wrong license version");

			// keep=true maps to hold value 1 and false maps to 0. A hold value of 0 releases the
			// lock right away.
			return AcquireLicense(feature, (LicenseHoldType)(keep ? 1 : 0));
		}

		public static bool AcquireLicense(string feature, LicenseHoldType hold)
		{
			return AcquireLicense(feature, hold, true, true);
		}

		public static IDisposable AcquireLicenseToken(string feature)
		{
			// A null or empty feature skips acquisition and still returns a token. A failed
			// acquire throws with the text from GetLastError.
			if (!String.IsNullOrEmpty(feature))
			{
				if (!AcquireLicense(feature, LicenseHoldType.AllowRelease))
				{
					throw new RobotStudioLicenseException(GetLastError());
				}
			}

			return new global::RobotStudio.API.Internal.LicenseToken(feature);
		}

        public static bool AcquireLicense(string feature, LicenseHoldType hold, bool allowLocal, bool allowFloating)
		{
            // Returns false without touching _lastError.
            if (_slm == null)
                return false;

			InvalidateCachedLicenseInformation();
			try
			{
				// A floating entry that lists the feature counts as success without taking a lock.
				if (_floatingLicenses.Any(l => l.Features.Contains(feature)))
				{
					return true;
				}

				// When allowLocal is false and no floating entry matched, the call fails with this
				// message in _lastError.
				if (!allowLocal)
				{
					throw new Exception("Floating licenses not supported");
				}

				if (_slm.Session == null)
				{
					// The session is opened lazily on the first local acquire.
					_slm.OpenSession("RobotStudio", CurrentVersion);
				}
				IFeatureLock featureLock;
				try
				{
					// Takes one lock. On failure it retries once with a mapped name if one exists;
					// otherwise the error reaches the outer catch.
					featureLock = _slm.Session.LockFeature(feature, 1, true);
				}
				catch
				{
					if (_mappedFeatures.ContainsKey(feature))
					{
						featureLock = _slm.Session.LockFeature(_mappedFeatures[feature], 1, true);
					}
					else
					{
						throw;
					}
				}

				// Hold 0 only checks that the feature can be locked. For AllowRelease, a repeat
				// acquire takes another lock but keeps the first stored one. Any other hold value
				// leaves the lock untracked here, and only Shutdown's UnlockAllFeatures ends it.
				if (hold == 0)
				{
					featureLock.Release();
				}
				else if (hold == LicenseHoldType.AllowRelease)
				{
					if (!_allowReleaseLicenses.ContainsKey(feature))
					{
						_allowReleaseLicenses.Add(feature, featureLock);
					}
				}

				_lastError = "OK";
				return true;
			}
			catch (Exception e)
			{
				_lastError = e.Message;

				//	The ISLMRuntime appends the error message with a hint about network licenses, which is not very
				//	useful, so we strip it off to avoid user confusion
				int i = _lastError.IndexOf(" If you're using Network");
				// "Feature not licensed. If you're using Network..." is cut to "Feature not
				// licensed."
				if (i != -1)
				{
					_lastError = _lastError.Substring(0, i);
				}
				return false;
			}
		}

		//	release a license acquired with LicenseHoldType.AllowRelease
		[Obsolete()]
		public static void ReleaseLicense(string feature, string version)
		{
			// The version argument is ignored.
			ReleaseLicense(feature);
		}

		public static void ReleaseLicense(string feature)
		{
			if (_slm == null)
				return;

			InvalidateCachedLicenseInformation();
			IFeatureLock featureLock;
			// Only features acquired with AllowRelease are found. Each call releases once, and the
			// entry is dropped when its count reaches 0, after which further calls find nothing.
			if (_allowReleaseLicenses.TryGetValue(feature, out featureLock))
			{
				featureLock.Release();
				if (featureLock.Count == 0)
				{
					_allowReleaseLicenses.Remove(feature);
				}
			}
		}

		//	return a string describing the last error
		//	if api return false or null
		public static string GetLastError()
		{
			return _lastError;
		}
		
		internal static void InvalidateCachedLicenseInformation()
		{
			// Both caches are cleared together so neither can outlive the other.
			_cachedLicenseInformation = null;
			_cachedFeatureState.Clear();
		}

		private static void CheckInit()
		{
			if (_slm == null)
			{
				throw new InvalidOperationException("LicenseValidator not initialized");
			}
		}

		private static IEnumerable<LicenseInformation> GetLicenseInformationList()
		{
			// If _slm is null, an empty list is cached and returned until the next invalidation.
			if (_cachedLicenseInformation == null)
			{
				_cachedLicenseInformation = new List<LicenseInformation>();

				if (_slm != null)
				{
					foreach (var slmLicense in _slm.Licenses.GetLicenses("RobotStudio", CurrentVersion))
					{
						LicenseInformation licInfo;
						GetLicenseInformation(slmLicense, out licInfo);
						_cachedLicenseInformation.Add(licInfo);
					}

					// Floating entries come after installed ones, so they appear even though every
					// installed entry is typed Standalone.
					_cachedLicenseInformation.AddRange(_floatingLicenses);
				}
			}
			return _cachedLicenseInformation;
		}

		private static void GetLicenseInformation(ILicense license, out LicenseInformation li)
		{
			li = new LicenseInformation();
			var features = new List<string>();

			int maxLockCount = 0;

			// A feature named "Trial" marks the license as a trial and is left out of Features.
			// The lock count is 0 when no session is open.
			foreach (var feature in license.Features)
			{
				if (feature.Name == "Trial")
					li.IsTrial = true;
				else
					features.Add(feature.Name);

				int lockCount = 0;
				if (_slm.Session != null)
				{
					lockCount = (int)_slm.Session.GetFeatureLockCount(feature.Name);
				}

				if (lockCount > maxLockCount)
					maxLockCount = lockCount;
			}

			li.Features = features.ToArray();
			li.Version = license.ProductVersion;
			li.ExpirationDate = license.ActualExpirationDate;
			// Any expiration in year 9000 or later is treated as permanent.
			li.IsPermanent = li.ExpirationDate.Year >= 9000;
			li.StartDate = license.IssueDate;
			// With a concurrent limit of 5 and the most-locked feature held 2 times,
			// AvailableLicenses becomes 3.
			li.TotalLicenses = (int)license.Limitations.ConcurrentUsageLimit;

			// available licenses is not exact
			li.AvailableLicenses = li.TotalLicenses - maxLockCount;

			li.Type = LicenseType.Standalone;
			li.MaxCheckoutTime = TimeSpan.Zero;
			li.VendorInfo = "";
			var eLicenseState = license.State;
			li.State = eLicenseState.ToString();
			if (eLicenseState == LicenseState.IdMismatch)
			{
				li.State = global::RobotStudio.Resources.Strings.LicenseIDMismatch;
			}
			// A non-empty FeatureLevel setting overrides the state of every license listed.
			string featureLevel = ConfigurationManager.AppSettings["FeatureLevel"];
			if (!string.IsNullOrEmpty(featureLevel))
			{
				li.State = "Disabled";
			}

			li.ActivationKey = license.ActivationKey;
		}

		/// <summary>
		/// Sorts best first. "Valid" beats other states, then non-trial beats trial, then
		/// Standalone beats other types, then permanent beats expiring, and finally the later
		/// expiry wins. For example, two valid standalone non-trial licenses expiring in 30 and 90
		/// days put the 90-day one first.
		/// </summary>
		private static int CompareLicenses(LicenseInformation lhs, LicenseInformation rhs)
		{
			if (lhs.State == rhs.State)
			{
				if (lhs.IsTrial == rhs.IsTrial)
				{
					if (lhs.Type == rhs.Type)
					{
						if (lhs.IsPermanent && rhs.IsPermanent)
							return 0;
						else if (lhs.IsPermanent)
							return -1;
						else if (rhs.IsPermanent)
							return 1;

						// The arguments are swapped so the later expiration sorts first.
						return DateTime.Compare(rhs.ExpirationDate, lhs.ExpirationDate);
					}
					else if (lhs.Type == LicenseType.Standalone)
						return -1;
					return 1;
				}
				else if (!lhs.IsTrial)
					return -1;
				return 1;
			}
			else if (lhs.State == "Valid")
				return -1;
			else if (rhs.State == "Valid")
				return 1;

			// The states differ but neither is "Valid", so the same tie-breaks apply with state
			// ignored.
			if (lhs.IsTrial == rhs.IsTrial)
			{
				if (lhs.Type == rhs.Type)
				{
					if (lhs.IsPermanent && rhs.IsPermanent)
						return 0;
					else if (lhs.IsPermanent)
						return -1;
					else if (rhs.IsPermanent)
						return 1;

					return DateTime.Compare(rhs.ExpirationDate, lhs.ExpirationDate);
				}
				else if (lhs.Type == LicenseType.Standalone)
					return -1;
				return 1;
			}
			else if (!lhs.IsTrial)
				return -1;
			return 1;
		}

		static string _lastError = string.Empty;
		static Dictionary<string, string> _cachedFeatureState = new Dictionary<string, string>();
		/// <summary>
		/// Read by listing and acquiring, and rewritten in place by UpdateFloatingLicenses.
		/// </summary>
		static List<LicenseInformation> _floatingLicenses = new List<LicenseInformation>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void InitSchoolEdition()
		{
			SLMRuntime.ExecuteMethod(null, "D1F94A9E04E04529966426A66DA9D818", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void InitPartnerEdition()
		{
			SLMRuntime.ExecuteMethod(null, "F928F5312BE2476CBBE46E9299DDC5F0", "", new object[0], null, null);
		}

		/// <summary>
		/// Looks up a non-public static method named "Acquire" plus each name, so "Premium" calls
		/// AcquirePremium. Names with no such method are skipped, exceptions are swallowed, and any
		/// return value is discarded.
		/// </summary>
		public static void AcquireFeatures(IEnumerable<string> features)
		{
			Type feaType = typeof(LicenseValidator);
			foreach (string fea in features)
			{
				MethodInfo feaMethod = feaType.GetMethod("Acquire" + fea, BindingFlags.Static | BindingFlags.NonPublic);
				if (feaMethod != null)
				{
					try
					{
						feaMethod.Invoke(null, new object[0]);
					}
					catch
					{
					}
				}
			}
		}

		static Distributor _distributor;
		public static Distributor Distributor
		{
			get 
			{
				// Stays null until Initialize has run, and once created it is kept even after
				// Shutdown.
				if (_distributor == null && Initialized)
				{
					_distributor = new Distributor();
				}
				return _distributor;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CheckCadLicense(string format)
		{
			SLMRuntime.ExecuteMethod(null, "DDE8A1A8F5FB424BB352C067EA70C852", "", new object[] { format }, null, null);
		}

        private const string _guid = "6e3db";            //RobotStudio's license GUID. Don't modify!

		/// <summary>
		/// Maps a feature name to another name, tried when a lookup finds no license or a lock
		/// attempt fails.
		/// </summary>
		private static Dictionary<string, string> _mappedFeatures = new Dictionary<string, string>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool AcquireExecute()
		{
			return (bool)SLMRuntime.ExecuteMethod(null, "FC8ACF77F8C64D21B63FE43019109268", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AcquirePremium()
		{
			SLMRuntime.ExecuteMethod(null, "CED3C986505B4B83BD361E40478DA5B4", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AcquireSchoolEdition()
		{
			SLMRuntime.ExecuteMethod(null, "88ED41195BBF4C2CA20902AF8301D596", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AcquirePartnerEdition()
		{
			SLMRuntime.ExecuteMethod(null, "575984A8F1D54C4AA857E83399ADAA00", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AcquireKMT_PowerPac()
		{
			SLMRuntime.ExecuteMethod(null, "0C868F0563D14476B11C86F5E4DF9EAF", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AcquireDRS_PowerPac()
		{
			SLMRuntime.ExecuteMethod(null, "82B7EE63A4364B8F9E40E8D1BE45E7FA", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AcquireEPS_Emulator()
		{
			SLMRuntime.ExecuteMethod(null, "C2202025D1474CF1B16FE4F2B9E0D6C7", "", new object[0], null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AcquireWolf_Additive()
		{
			SLMRuntime.ExecuteMethod(null, "206910D797A44450814F26BF304F2766", "", new object[0], null, null);
		}

		private static List<LicenseInformation> _cachedLicenseInformation;
		
		internal static void UpdateFloatingLicenses()
		{
			// The Distributor getter returns null before initialization, in which case nothing is
			// updated.
			if (_floatingLicenses != null && Distributor != null)
			{
				DateTime? expiration = Distributor.GetCurrentExpirationDate();
				for (int i = 0; i < _floatingLicenses.Count; i++)
				{
					var lic = _floatingLicenses[i];
					// A null expiration marks each entry permanent with DateTime.MaxValue;
					// otherwise every entry gets the same date.
					lic.IsPermanent = !expiration.HasValue;
					lic.ExpirationDate = expiration ?? DateTime.MaxValue;
					_floatingLicenses[i] = lic;
				}
				// Clears the caches so the merged list picks up the new dates.
				InvalidateCachedLicenseInformation();
			}
		}

		/// <summary>
		/// Set only by Initialize; Shutdown does not reset it.
		/// </summary>
		internal static bool _anyValidLicense = false;





	}
}
