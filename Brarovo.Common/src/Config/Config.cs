/*
 * Resolves the "Assets" and "Par" directory paths on first read, looking beside the executing
 * assembly and then under an optional subfolder set by SetSubFolderForSearch. A found path is
 * cached, so the subfolder only matters if it is set before the first successful lookup.
 */
using System.IO;
using System.Reflection;

namespace Brarovo.Common.Config
{
    public static class Config
    {
        static string folder = string.Empty;

        static private string pathToAssets = string.Empty;

        public static string PathToAssets
        {
            get
            {
                // An empty result is not cached, so a missing folder is searched again on every
                // read.
                if (string.IsNullOrEmpty(pathToAssets))
                {
                    pathToAssets = FindFolder("Assets");
                }
                return pathToAssets;
            }
        }

        static private string pathToPar = string.Empty;
        public static string PathToPar
        {
            get
            {
                if (string.IsNullOrEmpty(pathToPar))
                {
                    pathToPar = FindFolder("Par");
                }
                return pathToPar;
            }
        }

        public static void SetSubFolderForSearch(string folder)
        {
            Config.folder = folder;
        }

        private static string FindFolder(string name)
        {
            var assemblyRoot = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(assemblyRoot, name);

            if (!Directory.Exists(path))
            {
                // Example: with the assembly in C:\app and folder "bin", tries C:\app\Assets, then
                // C:\app\bin\Assets, else returns empty.
                path = Path.Combine(assemblyRoot, folder, name);
            }
            if (!Directory.Exists(path))
            {
                path = string.Empty;
            }

            return path;
        }
    }
}
