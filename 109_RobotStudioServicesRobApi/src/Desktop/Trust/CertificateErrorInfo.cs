/*
 * Holds one certificate problem passed to validation callbacks: protocol, certificate, chain error
 * and SSL policy errors, settable only inside this assembly; Dispose releases the certificate.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace RobotStudio.Services.RobApi.Desktop.Trust
{
    public sealed class CertificateErrorInfo : IDisposable
    {
        public string Protocol { get; internal set; }
        public X509Certificate2 Certificate { get; internal set; }
        public string ChainError { get; internal set; }
        public SslPolicyErrors PolicyErrors { get; internal set; }

        public void Dispose()
        {
            Certificate?.Dispose();
        }
    }
}
