using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Network.Updatework;
using Xunit;

namespace BELLETO.Tests
{
    // 004: the updater's work (UpdateApp) against a real FTP server on 127.0.0.1 (Debian's pyftpdlib,
    // installed by .ci/run), in a client folder the test makes, with the client.xml the test writes.
    public class UpdaterTests : IDisposable
    {
        private const string User = "update", Password = "secret";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> _processes = new List<Process>();
        private readonly int _port;

        public UpdaterTests()
        {
            string package = Path.Combine(_root, "ftp", "pkg");
            Directory.CreateDirectory(Path.Combine(package, "Other"));
            File.WriteAllText(Path.Combine(package, "app.txt"), "new app");
            File.WriteAllText(Path.Combine(package, "lib.dll"), "new lib");
            File.WriteAllText(Path.Combine(package, "Other", "skip.txt"), "not an update folder");
            Directory.CreateDirectory(ClientDir);
            File.WriteAllText(Path.Combine(ClientDir, "app.txt"), "old app");
            File.WriteAllText(Path.Combine(ClientDir, "lib.dll"), "old lib");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            Start(python, string.Format("ftpserver.py {0} \"{1}\" {2} {3}", _port, Path.Combine(_root, "ftp"), User, Password));
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", _port)) break; }
                catch (SocketException) when (i < 100) { Thread.Sleep(100); }
            }
        }

        private string ClientDir => Path.Combine(_root, "client");
        private string TempDir => Path.Combine(_root, "temp");
        private string ClientXml => Path.Combine(ClientDir, "client.xml");

        private Process Start(string file, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
            _processes.Add(process);
            return process;
        }

        public void Dispose()
        {
            foreach (var process in _processes)
            {
                try { process.Kill(); process.WaitForExit(); } catch (InvalidOperationException) { }
            }
            Directory.Delete(_root, true);
        }

        private UpdateApp Updater(double serverVersion, double clientVersion)
        {
            new ServerConfig { Version = serverVersion, UpdateFilePath = "pkg", UpdateFolders = new List<string> { "Plugins" } }
                .Save(Path.Combine(_root, "ftp", "serverconfig.xml"));
            var client = new ClientManage(ClientXml, "127.0.0.1:" + _port, "serverconfig.xml", TempDir) { Host = "" };
            client.ClientConfigs.Add(new ClientConfig(clientVersion) { DownLoadSuccess = true, UpdateSuccess = true });
            client.Save();
            var app = new UpdateApp(ClientXml, User, Password);
            app.ErrorEvent += ex => throw new Exception("update failed", ex);
            return app;
        }

        [Fact]
        public void ANewerServerVersionIsDownloadedAndCopiedOverTheClient()
        {
            var app = Updater(3, 2);

            Assert.Equal(UpdateNotify.Server, app.CheckUpdate());
            app.StartDownload();
            Assert.Equal("new app", File.ReadAllText(Path.Combine(TempDir, "app.txt")));
            app.StartCopy(ClientDir);

            Assert.Equal("new app", File.ReadAllText(Path.Combine(ClientDir, "app.txt")));
            Assert.Equal("new lib", File.ReadAllText(Path.Combine(ClientDir, "lib.dll")));
            Assert.False(Directory.Exists(Path.Combine(ClientDir, "Other")));
            Assert.Equal(FileState.Normal, FileAccessHelper.CheckFileState(Path.Combine(ClientDir, "app.txt")));
            var latest = ClientManage.Load(ClientXml).LatestConfig();
            Assert.Equal(3, latest.Version);
            Assert.True(latest.DownLoadSuccess && latest.UpdateSuccess);
        }

        // The check CopyFile makes before it replaces a file (through the native kernel32 stand-in): a file
        // another process holds reads as in use (it is then set aside as .delete), a free one as normal.
        [Fact]
        public void AFileHeldByAnotherProcessReadsAsInUse()
        {
            string file = Path.Combine(ClientDir, "lib.dll");
            Assert.Equal(FileState.NotExist, FileAccessHelper.CheckFileState(file + ".missing"));
            Assert.Equal(FileState.Normal, FileAccessHelper.CheckFileState(file));
            var holder = Start("flock", string.Format("--no-fork \"{0}\" sleep 60", file));
            for (int i = 0; FileAccessHelper.CheckFileState(file) != FileState.Monopoly; i++)
            {
                Assert.True(i < 100, "the file held by another process reads as free");
                Thread.Sleep(100);
            }
            holder.Kill();
            holder.WaitForExit();
            Assert.Equal(FileState.Normal, FileAccessHelper.CheckFileState(file));
        }

        // The client's check at start (013 UpdateOperator, on the UpdateApp of client.xml) adds the newer
        // version to client.xml and offers it; PE3Update, started for it on the same client.xml, finds it
        // still to download, downloads and copies it. Its own files it leaves in the download folder
        // client.xml names, for the restarted client's self-update (013 UpdateOperator, which Mono can't
        // load: WPF fields). Once installed the update is offered no more.
        [Fact]
        public void AnUpdateOfferedAtStartIsDownloadedByTheUpdaterAndCopied_ThenNotOfferedAgain()
        {
            File.WriteAllText(Path.Combine(_root, "ftp", "pkg", "PE3Update.exe"), "new updater");
            File.WriteAllText(Path.Combine(ClientDir, "PE3Update.exe"), "old updater");
            Assert.Equal(UpdateNotify.Server, Updater(3, 2).CheckUpdate());

            var updater = new UpdateApp(ClientXml, User, Password);
            updater.ErrorEvent += ex => throw new Exception("update failed", ex);
            Assert.Equal(UpdateNotify.Server, updater.CheckUpdate());
            updater.StartDownload();
            updater.StartCopy(ClientDir);

            Assert.Equal("new app", File.ReadAllText(Path.Combine(ClientDir, "app.txt")));
            Assert.Equal("old updater", File.ReadAllText(Path.Combine(ClientDir, "PE3Update.exe")));
            Assert.Equal("new updater", File.ReadAllText(Path.Combine(ClientManage.Load(ClientXml).TempFilePath, "PE3Update.exe")));
            Assert.Equal(UpdateNotify.Non, new UpdateApp(ClientXml, User, Password).CheckUpdate());
        }

        // After an update PE3Update restarts the host its client.xml names (BrilaViaUpdate.Exit); the
        // client.xml the client makes at its first start (ClientManage.Load) names the client, SVCP.exe,
        // here a script in the client's folder that leaves a mark. (The tests above leave the host out:
        // StartCopy's CloseHost reads every process's name, which under Mono fails for one that ends
        // meanwhile.)
        [Fact]
        public void TheUpdaterRestartsTheClientThatClientXmlNames()
        {
            string host = Path.Combine(ClientDir, "SVCP.exe");
            File.WriteAllText(host, "#!/bin/sh\necho restarted > restarted.txt\n");
            Start("chmod", "+x \"" + host + "\"").WaitForExit();
            var updater = new UpdateApp(ClientXml, User, Password);

            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(ClientDir);
            try { updater.StartHost(); }
            finally { Directory.SetCurrentDirectory(current); }

            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(ClientDir, "restarted.txt")), 10000), "the client was not restarted");
        }

        [Fact]
        public void AServerWithoutANewerVersionChangesNothing()
        {
            var app = Updater(2, 2);
            string clientXml = File.ReadAllText(ClientXml);

            Assert.Equal(UpdateNotify.Non, app.CheckUpdate());
            Assert.Equal(clientXml, File.ReadAllText(ClientXml));
            Assert.False(Directory.Exists(TempDir));
            Assert.Equal("old app", File.ReadAllText(Path.Combine(ClientDir, "app.txt")));
        }
    }
}
