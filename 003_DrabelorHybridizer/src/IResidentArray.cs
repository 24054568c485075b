/*
 * Interfaces with fixed GUIDs for arrays that hold a device pointer and a refresh status and offer
 * host and device refresh methods; IResidentData adds a read-only size.
 */
using System;
using System.Runtime.InteropServices;

namespace Drabelor.Hybridizer
{
    [Guid("A44E17E1-D5CF-4B50-8E40-ABF9C18DCB74")]
    public interface IResidentArray
    {
        ResidentArrayStatus Status { get; set; }

        void RefreshHost();

        void RefreshDevice();

        IntPtr DevicePointer { get; set; }
    }

    /// <summary>
    /// Values are pinned explicitly at 0, 1 and 2, with 0 meaning NoAction.
    /// </summary>
    public enum ResidentArrayStatus
    {
        NoAction = 0,
        DeviceNeedsRefresh = 1,
        HostNeedsRefresh = 2
    }


    [Guid("619C83F7-2415-47D3-9A0B-0611B0478FD7")]
    public interface IResidentData : IResidentArray
    {
        long Size { get; }
    }
}
