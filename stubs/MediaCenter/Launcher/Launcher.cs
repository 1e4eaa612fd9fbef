// Stand-in for Media Center's command-line launcher (MC<major>.exe): applies /Library "name",
// /LibraryReadOnly and /MCC command,parameter to the stand-in's library file; other options are
// accepted.
using System;

namespace MediaCenter
{
    public static class Launcher
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : string.Empty;
                switch (args[i].ToLowerInvariant())
                {
                    case "/library":
                        LibraryFile.Change(library => library.SetAttributeValue("name", value.Trim('"')));
                        i++;
                        break;
                    case "/libraryreadonly":
                        LibraryFile.Change(library => library.SetAttributeValue("readOnly", true));
                        break;
                    case "/mcc":
                        string[] parts = value.Split(',');
                        LibraryFile.RunCommand(int.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 0);
                        i++;
                        break;
                }
            }
            return 0;
        }
    }
}
