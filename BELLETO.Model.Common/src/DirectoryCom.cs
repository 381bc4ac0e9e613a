/*
 * Handles two file-system jobs: picking an unused, extension-less file path in a folder by
 * appending a growing counter, and listing a folder's files with a given extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BELLETO.Model.Common
{
    public class DirectoryCom
    {
        /// <summary>
        /// Tries counters from 0 upward and returns the first filepath\filenameN that no existing
        /// file matches once its extension is stripped. For example, if log0.txt exists and
        /// filename is "log", the result ends in \log1. The folder is created if it is missing.
        /// </summary>
        public static string GetFreeFilePath(string filepath, string filename)
        {
            int offset = 0;
            var tempname = string.Format("{0}\\{1}{2}", filepath, filename, offset);
            if (!Directory.Exists(filepath))
            {
                Directory.CreateDirectory(filepath);
            }

            while (FileNameExists(filepath, tempname))
            {
                offset++;
                tempname = string.Format("{0}\\{1}{2}", filepath, filename, offset);
            }
            return tempname;
        }

        private static bool FileNameExists(string filepath, string filename)
        {
            var filepaths = Directory.GetFiles(filepath);
            // Cuts each full path from GetFiles at its last dot, so any extension on the same base
            // name counts as taken.
            return filepaths.Select(file => file.LastIndexOf('.') < 0 ? file : file.Substring(0, file.LastIndexOf('.')))
                .Any(filehead => filename == filehead);
        }


        /// <summary>
        /// Returns null when path is a file or the listing throws, and an empty list when path does
        /// not exist. Otherwise it returns only the folder's top-level files whose extension equals
        /// extension exactly, dot included (for example ".xls").
        /// </summary>
        public static List<FileInfo> CheckDirectory(string path, string extension)
        {
            var list = new List<FileInfo>();
            try
            {
                if (File.Exists(path))
                    return null;
                //如果是目录
                if (Directory.Exists(path))
                {
                    var pathinfo = new DirectoryInfo(path);
                    var filepathes = pathinfo.GetFiles();
                    list.AddRange(filepathes.Where(info => Path.GetExtension(info.FullName) == extension));
                }
            }
            catch (Exception)
            {
                return null;
            }
            return list;
        }
    }
}
