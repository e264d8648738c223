/*
 * Shapes of the XML that the manager sends, read with XmlSerializer, plus the enums and event
 * arguments shared with the views. The serializer maps public fields to element names, so renaming
 * a field changes which XML it reads.
 */
using System;

namespace RepackedFeatures.Messages
{
    public class HostsInfo1815
    {
        public int current_host_index;
        public HostInfo1815[] hostsinfos;
    }

    public class HostInfo1815
    {
        public string host_friendly_name;
        public bool status;
        public int bus_type;
        public int osType;
        public int OSMajorVersion;
        public int OSMinorVersion;
        public int OSPatchVersion;
    }
}

namespace Calbelia.Non_Overlay_DLL.Messages
{
    public class HostsInfo4531
    {
        public HostInfo4531[] hosts;
    }

    public class HostInfo4531
    {
        public int os_type;
    }
}

namespace FenleRix.Models
{
    public class HostSwitchInfo
    {
        public ushort[] cookies;
    }
}

namespace Calbelia.Device
{
    /// <summary>
    /// Numbered from Windows = 1 up to iOS = 7.
    /// </summary>
    public enum Feature1815Platforms { Windows = 1, WinEmb, Linux, Chrome, Android, MacOS, iOS }

    public enum Feature4531Platforms { Windows = 1, WinEmb, Linux, Chrome, Android, MacOS, iOS }
}

namespace FenleRix.IPC.Types
{
    public enum DeviceType { Keyboard }

    public enum ConnectionType { Unknown, Receiver, Usb, Bluetooth }
}

namespace FenleRix.IPC.Parameter
{
    /// <summary>
    /// HostIdMax is 3, the number of host slots before it.
    /// </summary>
    public enum HostInfoID { Host1, Host2, Host3, HostIdMax }
}

namespace FenleRix.IPC.Messages
{
    public class DeviceArrivedEventArgs : EventArgs
    {
        public uint DeviceId { get; set; }
        public uint UnitId { get; set; }
    }
}

namespace FenleRix.Constants
{
    public enum OnboardingTutorials { FeatureTourNewKeyboard }
}
