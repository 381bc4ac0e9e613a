/*
 * Wraps FtpWebRequest for one server and base folder. Every request is built in
 * CreateFtpWebRequest with the stored credentials and timeout, binary mode and no keep-alive. A
 * folder download first sums all file sizes recursively and announces the total through
 * BeforeDownloadEvent. It then walks the tree again, fetching each file and reporting the running
 * byte count through DownloadEvent, and finally resets both counters. Folder entries are
 * identified by pairing the detailed listing with the name-only listing, and entries that would
 * resolve outside the local target are skipped. A single file can also be read straight into an
 * object with XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace BELLETO.ViewModel.Main
{
    public class FTP
    {
        /// <summary>
        /// Read only by the constructor to build the base path. Setting IP later leaves
        /// FtpRemotePath unchanged.
        /// </summary>
        private string _IP;
        private string _userID;
        private string _password;
        /// <summary>
        /// Base URI that every relative request path is appended to.
        /// </summary>
        private string _ftpRemotePath;

        /// <summary>
        /// 文件总大小
        /// </summary>
        private long filessize = 0;
        /// <summary>
        /// 已下载文件大小
        /// </summary>
        private long downsize = 0;
        /// <summary>
        /// Receives the total announced for the current folder download and the bytes fetched so
        /// far.
        /// </summary>
        public delegate void DownloadHandle(long tatal, long downed);
        /// <summary>
        /// Called after each chunk is written. The total is 0 when FtpDownload runs outside
        /// FtpDownLoadDirectory, because only that method sets filessize.
        /// </summary>
        public DownloadHandle DownloadEvent;
        public delegate void BeforeDownloadHandle(long total);
        private BeforeDownloadHandle beforeDownLoad;
        /// <summary>
        /// Custom accessors combine or remove the handler and retry with CompareExchange if another
        /// thread changed the field in between, so concurrent subscriptions do not overwrite each
        /// other.
        /// </summary>
        public event BeforeDownloadHandle BeforeDownloadEvent
        {
            add
            {
                BeforeDownloadHandle current = this.beforeDownLoad;
                BeforeDownloadHandle download;
                do
                {
                    download = current;
                    var func = (BeforeDownloadHandle)Delegate.Combine(download, value);
                    // CompareExchange returns the prior value. The loop ends once it equals the
                    // snapshot, meaning the swap took effect.
                    current = System.Threading.Interlocked.CompareExchange(ref this.beforeDownLoad, func, download);
                } while (current != download);
            }
            remove
            {
                BeforeDownloadHandle current = this.beforeDownLoad;
                BeforeDownloadHandle download;
                do
                {
                    download = current;
                    var func = (BeforeDownloadHandle)Delegate.Remove(download, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.beforeDownLoad, func, download);
                } while (current != download);
            }
        }
        /// <summary>
        /// In milliseconds (5000 means 5 s), applied to each request built by CreateFtpWebRequest.
        /// </summary>
        private int timeout = 5000;

        public FTP(string ip, string ftpRemotePath, string userid, string password)
        {
            _IP = ip;
            _userID = userid;
            _password = password;
            this._ftpRemotePath = string.Format(@"ftp://{0}/{1}/", ip, ftpRemotePath);

        }

        public string IP
        {
            get { return _IP; }
            set { _IP = value; }
        }
        public string UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;

            }
        }
        public string FtpRemotePath
        {
            get
            {
                return _ftpRemotePath;
            }
        }
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }
        /// <summary>
        /// 创建FtpWeb 请求
        /// </summary>
        /// <param name="URI">相对路径</param>
        /// <param name="method">操作方式</param>
        /// <returns>请求WEB</returns>
        private FtpWebRequest CreateFtpWebRequest(string ftppath, string method)
        {
            try
            {
                //通配符匹配得到最合适路径串
                string uri = string.Format("{0}{1}", FtpRemotePath, ftppath);
                // Every run of one or more slashes, including the one after the scheme, becomes
                // exactly two slashes.
                uri = Regex.Replace(uri, "[///]+", "//", RegexOptions.RightToLeft);
                FtpWebRequest ftpWeb = (FtpWebRequest)FtpWebRequest.Create(uri);
                ftpWeb.Timeout = this.Timeout;
                ftpWeb.Method = method;
                ftpWeb.Credentials = new NetworkCredential(UserID, Password);
                // Without keep-alive the control connection closes after each request, so each
                // call logs in again.
                ftpWeb.KeepAlive = false;
                // Binary mode transfers the file bytes unchanged.
                ftpWeb.UseBinary = true;
                return ftpWeb;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 下载(目标文件位置，本地保存位置)
        /// </summary>
        /// <param name="ftppath">远端文件路径</param>
        /// <param name="localpath">本地保存位置</param>
        public void FtpDownload(string ftppath, string localpath)
        {
            // Missing parent folders are created first so the FileStream can open the target.
            string dir = Path.GetDirectoryName(localpath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var ftpWeb = this.CreateFtpWebRequest(ftppath, WebRequestMethods.Ftp.DownloadFile);
            var ftpResponse = (FtpWebResponse)ftpWeb.GetResponse();
            Stream ftpStream = ftpResponse.GetResponseStream();
            // FileMode.Create overwrites an existing local file.
            using (FileStream outputStream = new FileStream(localpath, FileMode.Create))
            {
                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];
                // Reads at most 2048 bytes at a time; a read of 0 means the stream has ended.
                readCount = ftpStream.Read(buffer, 0, bufferSize);
                while (readCount > 0)
                {
                    outputStream.Write(buffer, 0, readCount);
                    // The running count spans every file of a folder download and is reset only
                    // when FtpDownLoadDirectory finishes.
                    downsize += readCount;
                    if (DownloadEvent != null) DownloadEvent(filessize, downsize);
                    readCount = ftpStream.Read(buffer, 0, bufferSize);
                }
            }
            ftpResponse.Close();
            ftpStream.Close();
        }
        /// <summary>
        /// 下载并反序列化返回
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="ftppath">路径</param>
        /// <returns></returns>
        public object FtpDownload(Type type, string ftppath)
        {
            FtpWebRequest ftpWeb = this.CreateFtpWebRequest(ftppath, WebRequestMethods.Ftp.DownloadFile);
            var ftpResponse = (FtpWebResponse)ftpWeb.GetResponse();
            // Decoded with the system default encoding unless a byte-order mark says otherwise,
            // because StreamReader detects marks by default.
            StreamReader stream = new StreamReader(ftpResponse.GetResponseStream(), Encoding.Default);
            XmlSerializer xmlser = new XmlSerializer(type);
            // Returns an object of the given type, which the caller casts.
            var ret = xmlser.Deserialize(stream);
            stream.Close();
            ftpResponse.Close();
            return ret;
        }

        /// <summary>
        /// 目录下文件列表
        /// </summary>
        /// <param name="path">远端路径</param>
        /// <returns>远端路径里文件列表</returns>
        public string[] FtpListDirectory(string path, string method)
        {
            // The method argument selects the listing kind; the folder walkers pass
            // ListDirectoryDetails and ListDirectory.
            FtpWebRequest ftpWeb = this.CreateFtpWebRequest(path, method);
            FtpWebResponse ftpResponse = (FtpWebResponse)ftpWeb.GetResponse();
            StreamReader stream = new StreamReader(ftpResponse.GetResponseStream(), Encoding.Default);

            StringBuilder datas = new StringBuilder();
            string tmpStr = stream.ReadLine();
            while (tmpStr != null)
            {
                datas.Append(tmpStr);
                // Lines are joined with '\n' so they can be split once at the end.
                datas.Append("\n");
                tmpStr = stream.ReadLine(); ;
            }
            stream.Close();
            ftpResponse.Close();
            // An empty listing returns an empty array rather than one empty string.
            if (datas.Length == 0)
            {
                return new string[0];
            }
            // Drops the final '\n' so the split has no empty last element. Example: "a", "b" →
            // "a\nb\n" → "a\nb" → ["a", "b"].
            datas.Remove(datas.Length - 1, 1);
            return datas.ToString().Split('\n');
        }
        /// <summary>
        /// 远程文件夹所有文件和子文件夹下载到本地（文件夹路径，下载路径）
        /// </summary>
        /// <param name="ftppath">远端路径</param>
        /// <param name="localpath">下载到本地的路径</param>
        public void FtpDownLoadDirectory(string ftppath, string localpath)
        {
            //获得文件总大小
            filessize = FtpDirectorySize(ftppath);
            // The total is announced before any file is fetched.
            if (beforeDownLoad != null) beforeDownLoad(filessize);
            FtpDownLoadDirectoryStart(ftppath, localpath);
            // Reset so the next folder download starts counting from zero.
            filessize = 0;
            downsize = 0;
        }

        private void FtpDownLoadDirectoryStart(string ftppath, string localpath)
        {
            // Both listings cover the same folder: the detailed lines show which entries are
            // folders ("<DIR>"), and the plain names give the exact entry name.
            string[] dirFiles = FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectoryDetails);
            string[] onlyFiles = FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectory);

            foreach (var dirFile in dirFiles)
            {
                string fileName = string.Empty;
                string file = string.Empty;
                foreach (var onlyFile in onlyFiles)
                {
                    // Keeps only the last path segment of a listed name for comparison.
                    file = Path.GetFileName(onlyFile);
                    // A detailed line matches the name it ends with after a space, ignoring case.
                    // Example: "... <DIR> docs" pairs with "docs".
                    if (dirFile.EndsWith(" " + file, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileName = file;
                        break;
                    }
                }
                // Skips entries whose local path would leave localpath, such as a name like
                // "..\x".
                if (!IsInsideFolder(localpath, fileName))
                {
                    continue;
                }
                // A folder entry recurses with both the remote and the local path extended by its
                // name.
                if (dirFile.Contains("<DIR>"))
                {
                    FtpDownLoadDirectoryStart(Path.Combine(ftppath, fileName), Path.Combine(localpath, fileName));
                }
                else
                {
                    // Files are addressed with '/' joins on both the remote and the local side.
                    this.FtpDownload(string.Format("{0}/{1}", ftppath, fileName), string.Format("{0}/{1}", localpath, fileName));
                }
            }
        }
        /// <summary>
        /// Both paths are made absolute, trimmed of trailing separators and compared ignoring case.
        /// Example: with base C:\out, "a.txt" gives C:\out\a.txt (true) and "..\b" gives C:\b
        /// (false). The added separator also rejects C:\outer. An empty folder means the current
        /// directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string name)
        {
            string baseDir = string.IsNullOrEmpty(folder) ? "." : folder;
            string baseFull = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(Path.Combine(baseDir, name)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(full, baseFull, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 获得远端文件大小
        /// </summary>
        /// <param name="ftppath">远端路径</param>
        /// <returns>目标文件大小</returns>
        public long FtpFileSize(string ftppath)
        {
            //用操作黑SIZE，得到诸如213 4143838的返回值，空格前代表状态码，后代表大小
            FtpWebRequest ftpWeb = this.CreateFtpWebRequest(ftppath, WebRequestMethods.Ftp.GetFileSize);
            FtpWebResponse ftpResponse = (FtpWebResponse)ftpWeb.GetResponse();
            ftpResponse.Close();
            // The SIZE reply carries the file size, which FtpWebResponse exposes as ContentLength.
            long fileSize = ftpResponse.ContentLength;
            ftpResponse.Close();
            return fileSize;
        }

        /// <summary>
        /// 远程文件夹大小（和）
        /// </summary>
        /// <param name="path">远端路径</param>
        /// <returns></returns>
        public long FtpDirectorySize(string ftppath)
        {
            // Uses the same listing pairing as the download walk, so both walks visit the same
            // entries.
            string[] dirFiles = FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectoryDetails);
            string[] onlyFiles = FtpListDirectory(ftppath, WebRequestMethods.Ftp.ListDirectory);
            long FileSize = 0;
            foreach (var dirFile in dirFiles)
            {
                string fileName = string.Empty;
                string file = string.Empty;
                foreach (var onlyFile in onlyFiles)
                {
                    file = Path.GetFileName(onlyFile);
                    if (dirFile.EndsWith(" " + file, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileName = file;
                        break;
                    }
                }
                if (dirFile.Contains("<DIR>"))
                {
                    // Nested folders add their recursive sum. Each file costs one SIZE request.
                    FileSize += FtpDirectorySize(Path.Combine(ftppath, fileName));
                    //获取内部文件夹大小
                }
                else
                {
                    FileSize += FtpFileSize(string.Format("{0}/{1}", ftppath, fileName));
                }
            }
            return FileSize;
        }
        /// <summary>
        /// 检查连接
        /// </summary>
        /// <returns></returns>
        public bool CheckConnected()
        {
            bool ret = false;
            // The request is built outside the try, so errors in building it propagate; only
            // errors from GetResponse return false.
            FtpWebRequest ftpWeb = this.CreateFtpWebRequest(string.Empty, WebRequestMethods.Ftp.ListDirectory);
            try
            {
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpWeb.GetResponse();
                ret = true;
                ftpResponse.Close();
            }
            catch (Exception)
            {
            }
            return ret;
        }
        /// <summary>
        /// Checks the server root with a fixed 3000 ms timeout, independent of any instance's path
        /// or timeout. KeepAlive is left at its default here.
        /// </summary>
        public static bool CheckConnected(string ip, string userid, string password)
        {
            bool ret = false;
            FtpWebRequest ftpWeb = (FtpWebRequest)FtpWebRequest.Create(string.Format(@"ftp://{0}/", ip));
            ftpWeb.Timeout = 3000;
            ftpWeb.UseBinary = true;
            ftpWeb.Method = WebRequestMethods.Ftp.ListDirectory;
            ftpWeb.Credentials = new NetworkCredential(userid, password);
            try
            {
                var ftpResponse = ftpWeb.GetResponse();
                ret = true;
                ftpResponse.Close();
            }
            catch (Exception)
            {
            }
            return ret;
        }
    }
}
