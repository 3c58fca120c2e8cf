/*
 * Probes a controller's RobAPI and RWS TLS ports, collects every certificate error, and hands the
 * accept-or-reject decision to ValidateServerCertificateCallback, which runs on the UI
 * synchronization context. A per-user list of accepted public keys is loaded from a
 * DPAPI-protected file in the static constructor. ValidateCertificateWithWhiteList consults that
 * list and saves new entries to the same file. ShowCertificateDialog has the same signature as the
 * prompt delegate that ValidateCertificateWithWhiteList takes.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RobotStudio.Services.RobApi.Desktop.Trust
{
    public static class TrustHelper
    {
        /// <summary>
        /// Set once by the static constructor; the list is read from and written to this file.
        /// </summary>
        private static readonly string _whiteListPath;
        private static byte[] _dpapiEntropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Holds the public key strings of accepted certificates. It may contain duplicates,
        /// because Distinct is applied only when saving, and no lock guards it.
        /// </summary>
        private static List<string> _certWhitelist = new List<string>();

        /// <summary>
        /// Called only when at least one handshake reported policy errors. It receives the
        /// controller and the collected error infos, and its result becomes the result of
        /// ValidateServerCertificate.
        /// </summary>
        public static Func<IRobNetscanController, CertificateErrorInfo[], bool> ValidateServerCertificateCallback
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true without calling the callback when both handshakes reported no errors.
        /// Connect or handshake exceptions propagate to the caller.
        /// </summary>
        internal static async Task<bool> ValidateServerCertificate(IRobNetscanController ctrl)
        {
            if (ctrl == null)
            {
                throw new ArgumentNullException(nameof(ctrl));
            }

            var failedCerts = new List<CertificateErrorInfo>();
            CertificateErrorInfo failedCert = null;
            try
            {
                // For example, a RobApi2PortNumber of 0 sends the RWS probe to port 443, while
                // RobApi1PortNumber is used as given.
                foreach (var protocol in new[] { (ctrl.RobApi1PortNumber, "RobAPI"), (ctrl.RobApi2PortNumber == 0 ? 443 : ctrl.RobApi2PortNumber, "RWS") })
                {
                    var tcpClient = new TcpClient();
                    SslStream sslStream = null;
                    try
                    {
                        // Reset on each pass so the finally block labels only a certificate
                        // captured for this port.
                        failedCert = null;
                        tcpClient.Connect(ctrl.IPAddress, protocol.Item1);
                        NetworkStream networkStream = tcpClient.GetStream();

                        // The delegate returns true for every certificate, so the handshake
                        // finishes and errors from both ports are gathered rather than stopping at
                        // the first.
                        sslStream = new SslStream(networkStream, false, delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                        {
                            if (sslPolicyErrors != SslPolicyErrors.None)
                            {
                                // The infos built here are disposed in the outer finally, after
                                // any callback has completed.
                                failedCerts.Add(failedCert = new CertificateErrorInfo
                                {
                                    Certificate = new X509Certificate2(certificate),
                                    ChainError = sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors) ? GetChainError(chain) : string.Empty,
                                    PolicyErrors = sslPolicyErrors
                                });
                            }

                            return true;
                        }, null, EncryptionPolicy.RequireEncryption);
                        await sslStream.AuthenticateAsClientAsync(ctrl.IPAddress).ConfigureAwait(false);
                    }
                    finally
                    {
                        // The Protocol label is set here because the validation delegate does not
                        // know which port it is checking.
                        if (failedCert != null)
                        {
                            failedCert.Protocol = protocol.Item2;
                        }

                        sslStream?.Dispose();
                        tcpClient.Dispose();
                    }

                    sslStream = null;
                }

                // Read once so that the null check and the posted call use the same delegate.
                var callback = ValidateServerCertificateCallback;
                if (failedCerts.Count == 0)
                {
                    return true;
                }
                else
                {
                    if (callback == null)
                    {
                        throw new RobApiException((RobHResult)RobResult.LOGIN_FAILED, "Server security certificate was invalid and no callback was specified.");
                    }

                    // Bridges the UI-thread call to the awaiting caller; an exception thrown by
                    // the callback faults the task and is rethrown at the await.
                    var callbackTask = new TaskCompletionSource<bool>();
                    var ctx = RobApiDesktopInit.UiSynchronizationContext;
                    if (ctx == null)
                    {
                        throw new RobApiException((RobHResult)RobResult.LOGIN_FAILED, "Server security certificate was invalid and RobApiDesktopInit.UiSynchronizationContext was not initialized.");
                    }
                    ctx.Post(delegate
                    {
                        try
                        {
                            callbackTask.TrySetResult(callback(ctrl, failedCerts.ToArray()));
                        }
                        catch (Exception ex)
                        {
                            callbackTask.TrySetException(ex);
                        }
                    }, null);
                    return await callbackTask.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                foreach (var failedCertInfo in failedCerts)
                {
                    failedCertInfo.Dispose();
                }
            }
        }

        internal static ServerCertificateValidationResponse ShowCertificateDialog(IRobNetscanController ctrl, CertificateErrorInfo[] errorInfos)
        {
            var dlg = new VerifyCertDlg(ctrl, errorInfos);
            dlg.ShowDialog(NativeWindow.FromHandle(RobHostServices.HostWindow));
            return dlg.Response;
        }

        /// <summary>
        /// A Reject response returns false. A WhiteList response adds the blocked keys and saves
        /// the file. Any other response returns true without saving.
        /// </summary>
        internal static bool ValidateCertificateWithWhiteList(IRobNetscanController ctrl, CertificateErrorInfo[] errorInfos, Func<IRobNetscanController, CertificateErrorInfo[], ServerCertificateValidationResponse> callback)
        {
            // This query is deferred, so it is re-evaluated against the current list each time it
            // is enumerated.
            var blockedCicos = errorInfos.Where(e => !_certWhitelist.Contains(e.Certificate.GetPublicKeyString()));
            // If every certificate's key is already listed, the prompt is skipped.
            if (!blockedCicos.Any())
            {
                return true;
            }

            var response = callback(ctrl, blockedCicos.ToArray());
            if (response == ServerCertificateValidationResponse.Reject)
            {
                return false;
            }
            else if (response == ServerCertificateValidationResponse.WhiteList)
            {
                _certWhitelist.AddRange(blockedCicos.Select(e => e.Certificate.GetPublicKeyString()));
                try
                {
                    // Writes newline-joined, de-duplicated keys as UTF-8, protected for the
                    // current user, and overwrites the file. A failure is reported, but the method
                    // still returns true.
                    var text = string.Join("\n", _certWhitelist.Distinct());
                    var data = ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(text), _dpapiEntropy, DataProtectionScope.CurrentUser);
                    File.WriteAllBytes(_whiteListPath, data);
                }
                catch (Exception ex)
                {
                    RobHostServices.OnInternalException(ex, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the StatusInformation of the first status that is not NoError, or null if there
        /// is none.
        /// </summary>
        internal static string GetChainError(X509Chain chain)
        {
            foreach (var status in chain.ChainStatus)
            {
                if (status.Status != X509ChainStatusFlags.NoError)
                {
                    return status.StatusInformation;
                }
            }
            return null;
        }

        static TrustHelper()
        {
            _whiteListPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DRAVEVIO", "RobotStudio", "ControllerWhitelist.dat");
            try
            {
                // If the file is missing, or any step throws, the list stays empty and the
                // exception is reported without being rethrown.
                if (File.Exists(_whiteListPath))
                {
                    // Uses the same entropy and scope as the save so that Unprotect can reverse
                    // it.
                    var bytes = ProtectedData.Unprotect(File.ReadAllBytes(_whiteListPath), _dpapiEntropy, DataProtectionScope.CurrentUser);
                    // Blank lines are skipped and entries are trimmed, so a trailing newline or
                    // stray whitespace adds no empty key.
                    var saved = System.Text.Encoding.UTF8.GetString(bytes).Split('\n').Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim());
                    _certWhitelist.AddRange(saved);
                }
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, true);
            }
        }
    }
}
