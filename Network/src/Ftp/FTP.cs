/*
 * Wraps FtpWebRequest for one server and base path, handling single files, XML objects, directory
 * listings, sizes and whole directory trees. FtpDownLoadDirectory first totals the tree through
 * FtpDirectorySize into filessize and raises BeforeDownloadEvent. It then walks the tree again
 * through FtpDownLoadDirectoryStart, whose FtpDownload calls add each chunk to downsize and report
 * both counters through DownloadEvent. Both walks pair the lines of a detailed listing with those
 * of a plain name listing by index, treating lines starting with "d" as directories and "-" as
 * files. Instance requests share timeout, credentials and binary mode through CreateFtpWebRequest.
 */
namespace Network.Ftp {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    public class FTP {
        /// <summary>
        /// Plain delegate field rather than an event, so callers can also replace or invoke it
        /// directly. It receives the directory total and the running byte count.
        /// </summary>
        public DownloadHandle DownloadEvent;
        private BeforeDownloadHandle beforeDownloadEvent;
        /// <summary>
        /// Total bytes of the tree being downloaded, set by FtpDownLoadDirectory and zero
        /// otherwise.
        /// </summary>
        private long filessize;
        /// <summary>
        /// Bytes written so far. FtpDownload only adds to it, and only FtpDownLoadDirectory resets
        /// it, after the whole tree is done.
        /// </summary>
        private long downsize;

        private string _IP;
        private string _userID;
        private string _password;
        private string _ftpRemotePath;
        /// <summary>
        /// Milliseconds, copied onto each request.
        /// </summary>
        private int timeout = 5000;

        public delegate void BeforeDownloadHandle(long total);
        public delegate void DownloadHandle(long tatal, long downed);

        public FTP(string ip, string ftpRemotePath, string userid, string password) {
            this._IP = ip;
            this._userID = userid;
            this._password = password;
            // The base URI is fixed here, so later changes through the IP property do not alter
            // where requests go.
            this._ftpRemotePath = string.Format(@"ftp://{0}/{1}/", ip, ftpRemotePath);
        }

        public event BeforeDownloadHandle BeforeDownloadEvent {
            add {
                this.beforeDownloadEvent = (BeforeDownloadHandle)Delegate.Combine(this.beforeDownloadEvent, value);
            }
            remove {
                this.beforeDownloadEvent = (BeforeDownloadHandle)Delegate.Remove(this.beforeDownloadEvent, value);
            }
        }

        public string IP {
            get {
                return this._IP;
            }
            set {
                this._IP = value;
            }
        }

        public string UserID {
            get {
                return this._userID;
            }
            set {
                this._userID = value;
            }
        }

        public string Password {
            get {
                return this._password;
            }
            set {
                this._password = value;
            }
        }

        public string FtpRemotePath {
            get {
                return this._ftpRemotePath;
            }
        }

        public int Timeout {
            get {
                return this.timeout;
            }
            set {
                this.timeout = value;
            }
        }

        private FtpWebRequest CreateFtpWebRequest(string ftppath, string method) {
            try {
                string uri = string.Format(@"{0}{1}", this.FtpRemotePath, ftppath);
                uri = Regex.Replace(uri, @"[///]+", "//", RegexOptions.RightToLeft);
                FtpWebRequest ftpWebRequest = (FtpWebRequest)WebRequest.Create(uri);
                ftpWebRequest.Timeout = this.Timeout;
                ftpWebRequest.Method = method;
                ftpWebRequest.Credentials = new NetworkCredential(this.UserID, this.Password);
                // With KeepAlive off, the control connection closes after each request, so every
                // call logs in afresh.
                ftpWebRequest.KeepAlive = false;
                ftpWebRequest.UseBinary = true;
                return ftpWebRequest;
            } catch (Exception err) {
                throw err;
            }
        }

        /// <summary>
        /// Streams the remote file to localpath in 2048-byte chunks and raises DownloadEvent after
        /// every chunk. It creates the local directory first and overwrites any existing file.
        /// </summary>
        public void FtpDownload(string ftppath, string localpath) {
            string dir = Path.GetDirectoryName(localpath);
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
            FtpWebRequest ftpWebRequest = this.CreateFtpWebRequest(ftppath, WebRequestMethods.Ftp.DownloadFile);
            FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
            Stream stream = ftpWebResponse.GetResponseStream();
            FileStream fileStream = new FileStream(localpath, FileMode.Create);
            int bufferSize = 2048;
            int readCount;
            byte[] buffer = new byte[bufferSize];
            readCount = stream.Read(buffer, 0, bufferSize);
            while (readCount > 0) {
                fileStream.Write(buffer, 0, readCount);
                this.downsize += readCount;
                if (this.DownloadEvent != null) {
                    this.DownloadEvent(filessize, downsize);
                }
                readCount = stream.Read(buffer, 0, bufferSize);
            }
            ftpWebResponse.Close();
            stream.Close();
            fileStream.Close();

        }

        /// <summary>
        /// Deserializes the remote file as XML of the given type, using the system default
        /// encoding. Any failure, from connection to parsing, yields null instead of an exception.
        /// </summary>
        public object FtpDownload(Type type, string ftppath) {
            object obj = null;
            try {
                FtpWebRequest ftpWebRequest = this.CreateFtpWebRequest(ftppath, WebRequestMethods.Ftp.DownloadFile);
                FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                StreamReader stream = new StreamReader(ftpWebResponse.GetResponseStream(), Encoding.Default);
                XmlSerializer xsm = new XmlSerializer(type);
                obj = xsm.Deserialize(stream);
                stream.Close();
                ftpWebResponse.Close();
            } catch (Exception) {
            }
            return obj;

        }

        /// <summary>
        /// Returns one entry per line the server sent for the given list method. An empty listing
        /// gives an empty array rather than one empty string.
        /// </summary>
        public string[] FtpListDirectory(string path, string method) {
            FtpWebRequest ftpWebRequest = this.CreateFtpWebRequest(path, method);
            FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
            StreamReader ftpFileStreadm = new StreamReader(ftpWebResponse.GetResponseStream(), Encoding.UTF8);
            StringBuilder ftpFileNames = new StringBuilder();
            string curLine = ftpFileStreadm.ReadLine();
            while (curLine != null) {
                ftpFileNames.Append(curLine);
                ftpFileNames.Append("\n");
                curLine = ftpFileStreadm.ReadLine();
            }
            ftpFileStreadm.Close();
            ftpWebResponse.Close();
            if (ftpFileNames.Length == 0) {
                return new string[0];
            }
            // Drops the separator appended after the last line, so Split does not produce a
            // trailing empty entry.
            ftpFileNames.Remove(ftpFileNames.Length - 1, 1);
            return ftpFileNames.ToString().Split('\n');
        }

        /// <summary>
        /// Sizes are totalled before downloading so progress handlers know the denominator from the
        /// first chunk. This costs a full extra walk of the tree, with one SIZE request per file.
        /// </summary>
        public void FtpDownLoadDirectory(string ftppath, string localpath) {
            //得到文件大小  
            this.filessize = this.FtpDirectorySize(ftppath);

            if (this.beforeDownloadEvent != null) {
                this.beforeDownloadEvent(this.filessize);
            }

            //开始下载
            this.FtpDownLoadDirectoryStart(ftppath, localpath);
            // Cleared so that a later single-file download or directory run starts counting from
            // zero.
            this.filessize = 0;
            this.downsize = 0;
        }

        private void FtpDownLoadDirectoryStart(string ftppath, string localpath) {
            // Assumes both listings return the same entries in the same order, since detail line i
            // is paired with name line i. A detail line repeated in the listing makes
            // Dictionary.Add throw.
            string[] dlStrings = this.FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectoryDetails);
            string[] files = this.FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectory);
            Dictionary<string, string> diclist = new Dictionary<string, string>();
            for (int i = 0; i < dlStrings.Length; i++) {
                diclist.Add(dlStrings[i], files[i]);
            }
            string details = null;
            string file = null;
            foreach (KeyValuePair<string, string> dl in diclist) {
                details = dl.Key;
                file = dl.Value;
                // Only the first character of the detail line is tested, so entries of other
                // kinds, such as links, are skipped.
                if (details.Substring(0, 1).Trim().Equals("d")) {
                    string[] info = file.Split('/');
                    // Keeps the last path segment, since a name listing may return paths rather
                    // than bare names.
                    file = info[info.Length - 1];
                    // Names that would resolve outside localpath, such as "..", are skipped rather
                    // than written.
                    if (!IsWithinDirectory(localpath, file)) {
                        continue;
                    }
                    this.FtpDownLoadDirectoryStart(Path.Combine(ftppath, file), Path.Combine(localpath, file));
                } else if (details.Substring(0, 1).Trim().Equals("-")) {
                    string[] info = file.Split('/');
                    file = info[info.Length - 1];
                    if (!IsWithinDirectory(localpath, file)) {
                        continue;
                    }
                    this.FtpDownload(string.Format("{0}/{1}", ftppath, file), string.Format("{0}/{1}", localpath, file));
                }
            }
        }

        /// <summary>
        /// Resolves both paths and checks, ignoring case, that the candidate starts with the base
        /// plus a separator. With base C:\tmp, "a" gives C:\tmp\a (inside) but "..\x" gives C:\x
        /// (outside). The added separator keeps C:\tmp2 from passing as inside C:\tmp, and an empty
        /// base means the current directory.
        /// </summary>
        private static bool IsWithinDirectory(string basePath, string name) {
            string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(basePath) ? "." : basePath, name));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        //得到文件大小  
        public long FtpFileSize(string ftppath) {
            // Sends a SIZE command and takes the byte count from the response's ContentLength.
            FtpWebRequest ftpWebRequest = this.CreateFtpWebRequest(ftppath, WebRequestMethods.Ftp.GetFileSize);
            FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
            ftpWebResponse.Close();
            long filesize = ftpWebResponse.ContentLength;
            ftpWebResponse.Close();
            return filesize;
        }

        //得到目录的大小  
        public long FtpDirectorySize(string ftppath) {
            // Recursively sums file sizes, using the same listing pairing and first-character test
            // as the download walk.
            long directorysize = 0;
            string[] dlStrings = this.FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectoryDetails);
            string[] files = this.FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectory);
            Dictionary<string, string> diclist = new Dictionary<string, string>();
            for (int i = 0; i < dlStrings.Length; i++) {
                diclist.Add(dlStrings[i], files[i]);
            }
            string details = null;
            string file = null;
            foreach (KeyValuePair<string, string> dl in diclist) {
                details = dl.Key;
                file = dl.Value;
                if (details.Substring(0, 1).Trim().Equals("d")) {
                    string[] info = file.Split('/');
                    file = info[info.Length - 1];
                    directorysize = directorysize + this.FtpDirectorySize(Path.Combine(ftppath, file));
                } else if (details.Substring(0, 1).Trim().Equals("-")) {
                    string[] info = file.Split('/');
                    file = info[info.Length - 1];
                    directorysize = directorysize + this.FtpFileSize(string.Format("{0}/{1}", ftppath, file));
                }
            }
            return directorysize;
        }

        public bool CheckConnected() {
            bool bRet = false;
            // The request is built outside the try, so a malformed address still throws; only
            // failures of the request itself give false.
            FtpWebRequest ftpWebRequest = this.CreateFtpWebRequest(string.Empty, WebRequestMethods.Ftp.ListDirectory);
            try {
                FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                bRet = true;
                ftpWebResponse.Close();
            } catch (Exception) {
            }
            return bRet;
        }

        /// <summary>
        /// Builds its own request to the server root with a fixed 3000 ms timeout, independent of
        /// any instance settings.
        /// </summary>
        public static bool CheckConnected(string ip, string userid, string password) {
            bool bRet = false;
            FtpWebRequest ftpWebRequest = (FtpWebRequest)WebRequest.Create(string.Format(@"ftp://{0}/", ip));
            ftpWebRequest.Timeout = 3000;
            ftpWebRequest.UseBinary = true;
            ftpWebRequest.Method = WebRequestMethods.Ftp.ListDirectory;
            ftpWebRequest.Credentials = new NetworkCredential(userid, password);
            try {
                WebResponse webResponse = ftpWebRequest.GetResponse();
                bRet = true;
                webResponse.Close();
            } catch (Exception) {
            }
            return bRet;
        }
    }
}
