using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Licensing;
using ILicense = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License.ILicense;

[assembly: InternalsVisibleTo("MainProgram.Tests")]

namespace DRAVEVIO.Robotics.Paint.RobView.License
{
    /// <summary>
    /// The RobView licence as the licensing runtime reports it: Premium, an evaluation (trial)
    /// licence with the days it has left, or none. Without a valid Premium licence nothing
    /// premium is allowed.
    /// </summary>
    public class License : ILicense
    {
        private const string ProductName = "RobView";
        private const string ProductVersion = "5.x";
        private const string PremiumFeature = "Premium";
        private const string TrialFeature = "Trial";

        private static readonly License m_current = new License();

        private readonly object m_lock = new object();
        private bool m_premium;
        private bool m_trial;
        private DateTime m_expirationDate = DateTime.MinValue;

        public static License Current
        {
            get { return m_current; }
        }

        private License()
        {
            Read();
        }

        /// <summary>
        /// Whole days until the evaluation licence expires; 0 once it has expired, or when there
        /// is no evaluation licence.
        /// </summary>
        public int EvaluationDaysLeft
        {
            get
            {
                lock (m_lock)
                {
                    return m_trial ? DaysLeft(m_expirationDate, DateTime.Today) : 0;
                }
            }
        }

        /// <summary>
        /// One line for the startup log.
        /// </summary>
        public string Status
        {
            get
            {
                lock (m_lock)
                {
                    if (m_trial)
                    {
                        int daysLeft = DaysLeft(m_expirationDate, DateTime.Today);
                        return daysLeft == 0 ? "License: evaluation license expired" : string.Format("License: evaluation license, {0} days left", daysLeft);
                    }
                    return m_premium ? "License: Premium" : "License: no license installed, Premium features are disabled";
                }
            }
        }

        /// <summary>
        /// The licence as the splash screen shows it.
        /// </summary>
        public string Description
        {
            get
            {
                lock (m_lock)
                {
                    if (m_trial)
                        return "Evaluation";
                    return m_premium ? "Premium" : "Unlicensed";
                }
            }
        }

        /// <summary>
        /// Verifies the licensing installation and reads the installed licences again, so the
        /// evaluation licence's days left are current.
        /// </summary>
        public void CheckEvaluationLicense()
        {
            if (!LicenseCheck.VerifyInstalledStatic())
                return;
            Read();
        }

        public bool CheckForPremiumLicense(bool showActivationDialog)
        {
            bool premium;
            lock (m_lock)
            {
                premium = m_premium && (!m_trial || DaysLeft(m_expirationDate, DateTime.Today) > 0);
            }
            if (!premium && showActivationDialog)
            {
                MessageBox.Show("No Premium license is activated on this PC. Contact your RobView supplier to get a Premium license.",
                    "RobView Premium", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return premium;
        }

        public bool IsTrial()
        {
            lock (m_lock)
            {
                return m_trial;
            }
        }

        /// <summary>
        /// Whole days from today until the expiration date, never below 0.
        /// </summary>
        internal static int DaysLeft(DateTime expirationDate, DateTime today)
        {
            int days = (expirationDate.Date - today.Date).Days;
            return days < 0 ? 0 : days;
        }

        /// <summary>
        /// A valid non-evaluation Premium licence wins; else the evaluation licence with the
        /// latest expiration date counts. A runtime that cannot be reached means no licence.
        /// </summary>
        private void Read()
        {
            bool premium = false;
            bool trial = false;
            bool trialValid = false;
            DateTime expirationDate = DateTime.MinValue;
            try
            {
                ISLMRuntime runtime = SLMRuntimeFactory.CachedForProtectedAssembly(Assembly.GetExecutingAssembly());
                foreach (Microsoft.Licensing.ILicense license in runtime.Licenses.GetLicenses(ProductName, ProductVersion))
                {
                    List<string> features = new List<string>();
                    foreach (IFeature feature in license.Features)
                        features.Add(feature.Name);
                    if (!features.Contains(PremiumFeature))
                        continue;
                    if (features.Contains(TrialFeature))
                    {
                        if (!premium && (!trial || license.ActualExpirationDate > expirationDate))
                        {
                            trial = true;
                            trialValid = license.State == LicenseState.Valid;
                            expirationDate = license.ActualExpirationDate;
                        }
                    }
                    else if (license.State == LicenseState.Valid)
                    {
                        premium = true;
                        trial = false;
                    }
                }
                if (trial)
                    premium = trialValid;
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
                premium = false;
                trial = false;
            }
            lock (m_lock)
            {
                m_premium = premium;
                m_trial = trial;
                m_expirationDate = expirationDate;
            }
        }
    }
}
