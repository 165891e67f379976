/*
 * Holds the base and custom file roots, both starting at the process's current directory. The
 * working-area folders are built by appending UI\WorkingArea to each root when read, so changing a
 * root also moves its working-area folder.
 */
using System;

namespace SelteRix
{
    public class PathInfo
    {
        internal const string WorkingAreaFilesPath = @"UI\WorkingArea"; // Path under Files subdirectories
        private string _BaseFilesPath;
        private string _CustomFilesPath;
        private string _ImageFilesPath;

        public string BaseFilesPath { get { return _BaseFilesPath; } set { _BaseFilesPath = value; } }
        public string BaseWorkingAreaFilesPath { get { return System.IO.Path.Combine(_BaseFilesPath, WorkingAreaFilesPath); } }
        public string CustomFilesPath { get { return _CustomFilesPath; } set { _CustomFilesPath = value; } }
        public string CustomWorkingAreaFilesPath { get { return System.IO.Path.Combine(_CustomFilesPath, WorkingAreaFilesPath); } }
        /// <summary>
        /// An empty image path falls back to an Icones folder under the base root, computed on each
        /// read.
        /// </summary>
        public string ImageFilesPath { get { string tempPath = _ImageFilesPath; if (tempPath == "") tempPath = System.IO.Path.Combine(_BaseFilesPath, "Icones"); return tempPath; } set { _ImageFilesPath = value; } }

        public PathInfo()
        {
            _BaseFilesPath = _CustomFilesPath = Environment.CurrentDirectory;
            _ImageFilesPath = "";
        }
    }
}
