/*
 * Declares the COM dispatch interfaces used to read a playback state. The automation object hands
 * out a zone collection, a zone is fetched from it by index, and that zone's playback object
 * exposes State. Each member is bound by DispId, so those ids, not the method names, decide which
 * server member is called.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace MediaCenter
{
    [ComImport]
    [Guid("BF9EA151-B5FE-4A06-A6B3-3687D6609037")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public partial interface IMJAutomation
    {
        [DispId(22)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMJZonesAutomation GetZones();
    }

    [ComImport]
    [Guid("2C03E49C-E18C-4F44-8D70-8B656AD43215")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMJZonesAutomation
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetNumberZones();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMJZoneAutomation GetZone(int nIndex);
    }

    [ComImport]
    [Guid("210DE2C7-269B-440E-85A6-184B8626831F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public partial interface IMJZoneAutomation
    {
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMJPlaybackAutomation GetPlayback();
    }

    [ComImport]
    [Guid("64057145-18D3-494A-AA34-303985B834D8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public partial interface IMJPlaybackAutomation
    {
        MJPlaybackStates State { [DispId(1)] get; [DispId(1)] set; }
    }

    /// <summary>
    /// Members take the values 0 to 3 in declaration order. These must match the numbers State
    /// carries, so reordering them changes their meaning.
    /// </summary>
    public enum MJPlaybackStates
    {
        PLAYSTATE_STOPPED,
        PLAYSTATE_PAUSED,
        PLAYSTATE_PLAYING,
        PLAYSTATE_WAITING
    }
}
