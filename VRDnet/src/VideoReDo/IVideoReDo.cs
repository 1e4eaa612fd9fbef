/*
 * Declares the managed, late-bound view of an automation object, covering opening and closing a
 * file, starting an ad scan, writing a project file, saving under a named profile, and reading the
 * profile list and program information as strings.
 */
namespace VideoReDo
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Dispatch-only COM interface: calls resolve by the DispId on each member, so member order
    /// here does not matter but every DispId must match the application's type library.
    /// </summary>
    [Guid("46C3A876-C5A0-4B7C-83BD-7AFED33DB1F3")]
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IVideoReDo
    {
        /// <summary>
        /// The getter and setter share DispId 3 because IDispatch tells them apart by the
        /// property-get or property-put invoke flag, not by separate ids.
        /// </summary>
        string VersionNumber { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] [DispId(3)] set; }
        string OpenedFilename { [DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] [DispId(10)] set; }
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(11)]
        bool FileOpen([MarshalAs(UnmanagedType.BStr)]string szFilename);
        /// <summary>
        /// DispIds here mix hex and decimal: 0x13 is 19, and 0x3C would equal the 60 used below.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(0x13)]
        bool Close();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(0x1f)]
        bool StartAdScan(int FastSearch, int AutoCut, int DisableDisplay);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x20)]
        string WriteProjectFile([MarshalAs(UnmanagedType.BStr)] string projectFilename);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(0x26)]
        bool FileOpenBatch([MarshalAs(UnmanagedType.BStr)]string szFilename);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x35)]
        string FileSaveProfile([MarshalAs(UnmanagedType.BStr)] string sfilename, [MarshalAs(UnmanagedType.BStr)] string sProfileName);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(0x36)]
        uint GetProfilesCount();
        /// <summary>
        /// GetProfilesCount returns a uint, but this index is a ushort, so a profile past 65535
        /// cannot be reached through it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(0x38)] [return: MarshalAs(UnmanagedType.BStr)]
        string GetProfileName(ushort iIndex);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x39)]
        string GetProfileXML(ushort iIndex);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(60)] [return: MarshalAs(UnmanagedType.BStr)]
        string GetProgramInfoXML();
    }
}
