// Stand-in for the rest of Media Center's automation type library: the interfaces and members
// that the project calls, beside the declarations in Interop.MediaCenter.cs.
using System.Runtime.InteropServices;

namespace MediaCenter
{
    public partial interface IMJAutomation
    {
        IMJVersionAutomation GetVersion();
        int GetWindowHandle();
        void GetLibrary(ref string libraryName, ref string libraryFolder);
        IMJFieldsAutomation GetFields();
        IMJFileAutomation GetFile(string filename);
        IMJFileAutomation GetFileByKey(int key);
        IMJFileAutomation ImportFile(string filename);
        IMJFilesAutomation CreateFiles();
        IMJPlaylistsAutomation GetPlaylists();
    }

    public partial interface IMJZoneAutomation
    {
        IMJCurPlaylistAutomation GetCurPlaylist();
    }

    public partial interface IMJPlaybackAutomation
    {
        void Play();
        void Stop();
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D01")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJVersionAutomation
    {
        string Version { get; }
        int Major { get; }
        int Minor { get; }
        int Build { get; }
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D02")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJCurPlaylistAutomation
    {
        int Position { get; set; }
        void RemoveAllFiles();
        void AddFileByKey(int key, int position);
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D03")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJPlaylistsAutomation
    {
        int GetNumberPlaylists();
        IMJPlaylistAutomation GetPlaylist(int index);
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D04")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJPlaylistAutomation
    {
        string Name { get; }
        string Path { get; }
        IMJFilesAutomation GetFiles();
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D05")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJFilesAutomation
    {
        int GetNumberFiles();
        IMJFileAutomation GetFile(int index);
        void AddFile(string filename);
        void AddFileByKey(int key);
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D06")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJFileAutomation
    {
        string Filename { get; }
        string Comment { get; set; }
        string Get(string field, bool formatted);
        void Set(string field, string value);
        void SetNoDirty(string field, string value);
        void SaveToTag();
        void UpdateFromFile(bool refreshTags, bool refreshProperties);
        int GetKey();
        bool SilentDeleteFile();
        string GetAvailableFilename();
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJFieldsAutomation
    {
        int GetNumberFields();
        IMJFieldAutomation GetField(int index);
    }

    [ComImport]
    [Guid("0E6A4C1F-4B7C-4E3B-9D1E-5A2F6B7C8D08")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJFieldAutomation
    {
        string GetName(bool displayName);
    }

    /// <summary>
    /// The player's notifications: an event family, a command and an optional parameter.
    /// </summary>
    public delegate void MJEventHandler(string eventType, string command, string parameter);
}
