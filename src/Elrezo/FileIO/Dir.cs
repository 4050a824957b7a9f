using System.IO;

namespace Elrezo.FileIO
{
    /// <summary>
    /// A folder that files are kept in. ResourceDir is the application's writable data folder.
    /// </summary>
    public class Dir
    {
        readonly string root;

        public Dir(string root)
        {
            this.root = root;
        }

        public static Dir ResourceDir
        {
            get { return new Dir(UnityEngine.Application.persistentDataPath); }
        }

        public string Root
        {
            get { return root; }
        }

        /// <summary>
        /// The absolute path of name in this folder; the folder is made when missing.
        /// </summary>
        public string GetAbsolutePath(string name)
        {
            var path = Path.GetFullPath(Path.Combine(root, name));
            var dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return path;
        }
    }
}
