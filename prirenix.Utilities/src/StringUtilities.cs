using System;
using System.IO;
using System.Text;

namespace prirenix.Utilities
{
    public static class StringUtilities
    {
        private static readonly Random _random = new Random();

        /// <summary>
        /// An empty extension is allowed here; the other form decides.
        /// </summary>
        public static bool IsValidFileExtension(string extension)
        {
            return IsValidFileExtension(extension, true);
        }

        /// <summary>
        /// An extension, with or without its leading dot, that holds no further dot and no
        /// character a file name may not hold.
        /// </summary>
        public static bool IsValidFileExtension(string extension, bool allowEmpty)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return allowEmpty;
            }
            string name = FilesystemUtilities.FileExtensionWithoutDot(extension);
            return name.Length > 0 && !name.Contains(".") && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// The first length characters, or the whole text when it is shorter.
        /// </summary>
        public static string Left(string text, int length)
        {
            if (text == null)
            {
                return null;
            }
            return text.Length <= length ? text : text.Substring(0, length);
        }

        public static string RandomString(int length)
        {
            const string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var sb = new StringBuilder(length);
            lock (_random)
            {
                for (int i = 0; i < length; i++)
                {
                    sb.Append(characters[_random.Next(characters.Length)]);
                }
            }
            return sb.ToString();
        }
    }
}
