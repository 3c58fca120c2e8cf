using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// The cache factory, the version log factory and the servers are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileSystem.Tests
{
    /// <summary>A fresh folder under the temp folder, removed afterwards.</summary>
    sealed class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fstest-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public string this[string relative] => System.IO.Path.Combine(Path, relative.TrimStart('/'));

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    static class Text
    {
        public static Stream Of(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        public static string Read(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8)) return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// vsftpd or sshd started on 127.0.0.1 with a config of its own, for one test. They log in the
    /// local user rvftp (password rvftp), which .ci/run creates. A missing server fails the test.
    /// </summary>
    sealed class TestServer : IDisposable
    {
        public const string User = "rvftp";
        public const string Password = "rvftp";

        readonly Process _process;
        readonly TempDir _config = new TempDir();

        public readonly string Host;

        TestServer(Func<string, int, ProcessStartInfo> start)
        {
            int port = FreePort();
            Host = "127.0.0.1:" + port;
            _process = Process.Start(start(_config.Path, port));
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (var client = new TcpClient()) { client.Connect(IPAddress.Loopback, port); return; }
                }
                catch (SocketException) { Thread.Sleep(100); }
                if (_process.HasExited) break;
            }
            string error = _process.HasExited ? _process.StandardError.ReadToEnd() : "";
            Dispose();
            throw new InvalidOperationException("The test server did not start on port " + port + ": " + error);
        }

        public static TestServer Ftp() => new TestServer((dir, port) =>
        {
            string conf = System.IO.Path.Combine(dir, "vsftpd.conf");
            File.WriteAllText(conf, string.Join("\n",
                "listen=YES", "listen_ipv6=NO", "listen_address=127.0.0.1", "listen_port=" + port, "background=NO",
                "anonymous_enable=NO", "local_enable=YES", "write_enable=YES", "local_umask=022", "pasv_enable=YES",
                "pasv_address=127.0.0.1", "seccomp_sandbox=NO", "pam_service_name=vsftpd",
                "secure_chroot_dir=/var/run/vsftpd/empty", "xferlog_enable=NO") + "\n");
            return Info("/usr/sbin/vsftpd", conf);
        });

        public static TestServer Sftp() => new TestServer((dir, port) =>
        {
            string key = System.IO.Path.Combine(dir, "host_key");
            using (var keygen = Process.Start(Info("/usr/bin/ssh-keygen", "-q -t ed25519 -N \"\" -f " + key))) keygen.WaitForExit();
            string conf = System.IO.Path.Combine(dir, "sshd_config");
            File.WriteAllText(conf, string.Join("\n",
                "Port " + port, "ListenAddress 127.0.0.1", "HostKey " + key, "PidFile " + System.IO.Path.Combine(dir, "sshd.pid"),
                "PasswordAuthentication yes", "KbdInteractiveAuthentication no", "UsePAM yes", "StrictModes no",
                "Subsystem sftp internal-sftp") + "\n");
            Directory.CreateDirectory("/run/sshd");
            return Info("/usr/sbin/sshd", "-D -e -f " + conf);
        });

        static ProcessStartInfo Info(string file, string arguments) => new ProcessStartInfo(file, arguments)
        {
            UseShellExecute = false,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
        };

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A folder the server's user may write to.</summary>
        public static TempDir SharedDir()
        {
            var dir = new TempDir();
            Share(dir.Path);
            return dir;
        }

        /// <summary>Lets the server's user write in the folder.</summary>
        public static void Share(string path)
        {
            using (var chmod = Process.Start(Info("/bin/chmod", "0777 " + path))) chmod.WaitForExit();
        }

        public void Dispose()
        {
            try { if (!_process.HasExited) { _process.Kill(); _process.WaitForExit(5000); } } catch (InvalidOperationException) { }
            _config.Dispose();
        }
    }
}
