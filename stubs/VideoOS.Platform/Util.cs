// Stand-in for part of the VideoOS.Platform SDK: the one setting of the stand-in recording server.
using System;

namespace VideoOS.Platform.Util
{
    /// <summary>
    /// Names the data folder of the stand-in: each sub-folder is a camera, and saved view item
    /// properties are kept beside them.
    /// </summary>
    public static class DataFolder
    {
        /// <summary>
        /// The environment variable that names the data folder.
        /// </summary>
        public const string Variable = "VIDEOOS_STUB_DATA";

        /// <summary>
        /// The folder the variable names, or the current folder when it is not set.
        /// </summary>
        public static string Path
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(Variable);
                return string.IsNullOrEmpty(path) ? Environment.CurrentDirectory : path;
            }
        }
    }
}
