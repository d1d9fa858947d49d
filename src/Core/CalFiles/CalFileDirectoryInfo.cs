using System.IO;

namespace Keysight.ObtPhysics.NG.Core.CalFiles
{
    /// <summary>
    /// Where cal files are stored: the configuration base folder, base-box files in its BaseBox folder and
    /// each head's files in a folder named by the head (its serialization id).
    /// </summary>
    public static class CalFileDirectoryInfo
    {
        private const string BASE_BOX_DIRECTORY = "BaseBox";

        /// <summary>
        /// The configuration base folder.
        /// </summary>
        public static string GetBasePath()
        {
            // Every cal folder is derived from this one base folder.
            return Keysight.ObtPhysics.ConfigDir.BaseFolder;
        }

        /// <summary>
        /// The folder of the base box's cal files: its name under the base folder, or with fullPath its full path.
        /// </summary>
        public static string GetPrimaryDirectory(bool fullPath)
        {
            // Example: base folder <base> gives <base>\BaseBox with fullPath, and "BaseBox" alone
            // without it.
            return fullPath ? Path.Combine(GetBasePath(), BASE_BOX_DIRECTORY) : BASE_BOX_DIRECTORY;
        }
    }
}
