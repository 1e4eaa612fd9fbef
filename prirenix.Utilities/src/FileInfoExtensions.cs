using System.IO;

namespace prirenix.Utilities
{
    public static class FileInfoExtensions
    {
        /// <summary>
        /// The same path with another extension; nothing on disk changes.
        /// </summary>
        public static FileInfo ExtensionChanger(this FileInfo file, string newExtension)
        {
            return new FileInfo(Path.ChangeExtension(file.FullName, newExtension));
        }
    }
}
