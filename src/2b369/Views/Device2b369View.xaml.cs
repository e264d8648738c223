/*
 * A keyboard device view that hands its XAML elements to the shared base, asks the manager for
 * function-key, backlight and host data when shown, and rebuilds a list of host connection entries
 * whenever host info is updated. Each entry is built from per-device dictionaries on the core
 * window: HostInfo1815Dict decides how many entries exist, while HostSwitchDict and
 * HostInfo4531Dict only supply cookies and a fallback OS type. DeviceConnectionFlowUpdate later
 * changes IsActive on the entry at the current host index, so it only acts once
 * DeviceHostInfoUpdate has filled the collection.
 */
using FenleRix.Controls;
using FenleRix.IPC.Parameter;
using FenleRix.IPC.Types;
using System.Windows.Controls;
using System.Windows.Input;
using FenleRix.Models;
using Calbelia.Windows.Input;
using GarlanixUIUtilities;
using FenleRix.IPC.Messages;
using Calbelia.Non_Overlay_DLL.Messages;
using Calbelia.Device;
using FenleRix.ViewModels;
using FenleRix.PopupWindows;
using RepackedFeatures.Messages;
using System.Windows;
using System.Windows.Media.Animation;
using FenleRix.Util;
using GarlanixUIUtilities.Helpers;
using System.Collections.ObjectModel;
using FenleRix.Constants;

namespace FenleRix.Views
{
    /// <summary>
    /// Interaction logic for Device2b369View.xaml
    /// </summary>
    public partial class Device2b369View : DeviceBase
    {
        /// <summary>
        /// Passed to the base constructor as the device id and used as the key for every
        /// core-window host dictionary lookup in this class.
        /// </summary>
        public const uint DEVICE_ID = 0x2b369;

        #region Constructors
        /// <summary>
        /// Only loads the XAML; the base element properties, merged dictionaries and feature tour
        /// command stay unset.
        /// </summary>
        public Device2b369View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base always receives DEVICE_ID and the keyboard type, and extId is passed through as
        /// the extended id.
        /// </summary>
        public Device2b369View(Util.ICoreUI parent, uint devId, uint extId) : base(parent, DEVICE_ID, DeviceType.Keyboard, extId)
        {
            GarlanixTracer.TraceInformation(string.Format("{0:x} : {1} ctor - Initialize", DEVICE_ID, extId));
            DataContext = this;

            // Must run before the Base* assignments, because the named elements below only exist
            // after the XAML is loaded; otherwise the base would hold nulls.
            InitializeComponent();
            BasePresentationGrid = PresentationGrid;
            BaseProductImage = ProductImage;
            BaseDeviceTabShade = DeviceTabShade;
            BaseDeviceTabControl = DeviceTabControl;
            BaseFirstTabItem = FirstTabItem;
            BaseFirstTabContent = FirstTabContent;
            BaseSecondTabItem = SecondTabItem;
            BaseSecondTabContent = SecondTabContent;
            BaseIsTabContentSeparated = true;
            BaseAppProfStripPanel = this.AppProfileControl;

            // Merges the base's shared dictionaries into this view, so resource lookups from its
            // own XAML can resolve them.
            foreach (ResourceDictionary d in BaseDictionaries)
            {
                Resources.MergedDictionaries.Add(d);
            }

            IsFeatureTourButtonVisible = true;
            // The command parameter is ignored; executing it always starts the same feature tour.
            FeatureTourCommand = new Calbelia.Windows.Input.RelayCommand((w) => FeatureTourCommandExecute());
        }

        #endregion

        #region DeviceBase Override

        public override void AddedToView(bool fromDevSel)
        {
            // Queries the manager for function-key, backlight and both host info kinds for this
            // device before the base runs its own AddedToView logic.
            PostToMgr.SendGetFnKeyCompatiblePair(0);
            PostToMgr.SendGetFnKeySupportedDevices();
            PostToMgr.SendGetFnKeyState(DEVICE_ID, UnitId, "", "");
            PostToMgr.SendGetBacklightState(DEVICE_ID, UnitId, "", "");
            PostToMgr.SendGet4531HostInfo(DEVICE_ID);
            PostToMgr.SendGet1815HostInfo(DEVICE_ID);
            base.AddedToView(fromDevSel);
        }

        /// <summary>
        /// Handler for a device arrival event.
        /// requests the host info of this device when it arrives
        /// </summary>
        /// <param name="e"> DeviceArrivedEventArgs contains the device and unit id</param>
        public override void DeviceArrived(DeviceArrivedEventArgs e)
        {
            base.DeviceArrived(e);

            // Arrivals of other devices only reach the base handler; for this device both host
            // info kinds are requested again.
            if (e.DeviceId == DeviceId)
            {
                FenleRix.Util.PostToMgr.SendGet1815HostInfo(DeviceId);
                FenleRix.Util.PostToMgr.SendGet4531HostInfo(DeviceId);
            }
        }

        public override void DeviceHostInfoUpdate(uint deviceId, uint unitId, bool bIsActive)
        {
            base.DeviceHostInfoUpdate(deviceId, unitId, bIsActive);

            if (DeviceId == deviceId)
            {
                // A unit id of 0 never overwrites the stored one.
                if (UnitId != unitId && unitId != 0)
                {
                    UnitId = unitId;
                }
                // Any existing collection is emptied first so current bindings show nothing stale;
                // the new entries go into a separate collection that is swapped in at the end. If
                // HostInfo1815Dict has no entry for this device, the result is an empty
                // collection.
                if (HostInfoCollection == null)
                {
                    HostInfoCollection = new ObservableCollection<CustomHostInfoObject>();
                }
                else
                {
                    HostInfoCollection.Clear();
                }
                ObservableCollection<CustomHostInfoObject> hostInfoCol = new ObservableCollection<CustomHostInfoObject>();

                if (CoreWindow.Actual.HostInfo1815Dict != null &&
                    CoreWindow.Actual.HostInfo1815Dict.ContainsKey(DEVICE_ID))
                {
                    // Multipoint info includes the host name, OS name and whether this is the active host (current connection point)
                    for (int i = 0; i < CoreWindow.Actual.HostInfo1815Dict[DEVICE_ID].hostsinfos.Length; i++)
                    {
                        CustomHostInfoObject hostInfo = new CustomHostInfoObject();
                        hostInfo.DisplayId = (uint)(i + 1); // A user-friendly connection number; hostId is 0..n-1

                        // Host switch cookies are used to keep track of setting synchronization between firmware and our local PC copy
                        if (CoreWindow.Actual.HostSwitchDict != null &&
                            CoreWindow.Actual.HostSwitchDict.ContainsKey(DEVICE_ID) &&
                            CoreWindow.Actual.HostSwitchDict[DEVICE_ID].cookies.Length > i)
                        {
                            // Uses the host switch cookie only when that dictionary has one at
                            // index i; otherwise the cookie defaults to 1.
                            hostInfo.CookieVal = CoreWindow.Actual.HostSwitchDict[DEVICE_ID].cookies[i];
                        }
                        else
                        {
                            hostInfo.CookieVal = 1;
                        }
                        hostInfo.Hi1815 = CoreWindow.Actual.HostInfo1815Dict[DEVICE_ID].hostsinfos[i];
                        hostInfo.DisplayHostName = hostInfo.Hi1815.host_friendly_name;
                        // An entry is active only if its index matches current_host_index and the
                        // caller reports active; for example, with index 1 and bIsActive true,
                        // only the entry with DisplayId 2 is active.
                        hostInfo.IsActive = ((i == CoreWindow.Actual.HostInfo1815Dict[DEVICE_ID].current_host_index) && bIsActive);
                        // An entry counts as set when it is active or its reported status flag is
                        // true.
                        hostInfo.IsSet = hostInfo.IsActive || hostInfo.Hi1815.status;
                        // Stores the name of the ConnectionType value; a number with no named
                        // value is kept as its digits.
                        hostInfo.BusType = ((ConnectionType)(CoreWindow.Actual.HostInfo1815Dict[DEVICE_ID].hostsinfos[i].bus_type)).ToString();

                        // Make sure OS type was filled-in
                        if (hostInfo.Hi1815.osType > 0)
                        {
                            // Now also display the host's OS type
                            Feature1815Platforms osPlatform = (Feature1815Platforms)hostInfo.Hi1815.osType;
                            // The resource key is the prefix plus the enum name; a missing or
                            // non-string resource leaves DisplayOsName null, which skips the
                            // version suffix and triggers the fallback below.
                            hostInfo.DisplayOsName = base.CoreWindow.Actual.TryFindResource("MPHostInfo:" + osPlatform.ToString()) as string;

                            // If we found a local resource string for the OS name, append the digits of the
                            // returned OS version
                            if (hostInfo.DisplayOsName != null && (hostInfo.Hi1815.OSMajorVersion > 0))
                            {
                                // Version parts are appended only while each is above zero, so
                                // major 10, minor 0, patch 3 gives " 10", because the patch is
                                // checked only inside the minor branch.
                                hostInfo.DisplayOsName += string.Format(" {0}", hostInfo.Hi1815.OSMajorVersion);
                                if (hostInfo.Hi1815.OSMinorVersion > 0)
                                {
                                    hostInfo.DisplayOsName += string.Format(".{0}", hostInfo.Hi1815.OSMinorVersion);
                                    if (hostInfo.Hi1815.OSPatchVersion > 0)
                                    {
                                        hostInfo.DisplayOsName += string.Format(".{0}", hostInfo.Hi1815.OSPatchVersion);
                                    }
                                }
                            }

                            // If no OS resource could be found, fall back to the connection number
                            if (hostInfo.DisplayOsName == null)
                            {
                                // With no OS string found, the connection number is shown instead,
                                // e.g. "2" for index 1.
                                hostInfo.DisplayOsName = string.Format("{0}", hostInfo.DisplayId);
                            }
                        }
                        else if (hostInfo.IsActive)
                        {
                            // Current connection is the current PC and it has not specified OS type
                            hostInfo.DisplayOsName = string.Format("Windows {0}", OsVersionHelper.getDoubleOsVersion());
                        }
                        else if (CoreWindow.Actual.HostInfo4531Dict != null &&
                            CoreWindow.Actual.HostInfo4531Dict.ContainsKey(DEVICE_ID) &&
                            (CoreWindow.Actual.HostInfo4531Dict[DEVICE_ID].hosts.Length > i) &&
                            hostInfo.IsSet)
                        {
                            // Fall back to the OS type of the reported host info
                            hostInfo.Hi4531 = CoreWindow.Actual.HostInfo4531Dict[DEVICE_ID].hosts[i];
                            // This branch is reached only when osType is 0, the entry is not
                            // active, HostInfo4531Dict holds a host at index i, and the entry is
                            // set.
                            Feature4531Platforms osPlatform = (Feature4531Platforms)hostInfo.Hi4531.os_type;
                            hostInfo.DisplayOsName = base.CoreWindow.Actual.TryFindResource("MPHostInfo:" + osPlatform.ToString()) as string;

                            // If no OS resource could be found, fall back to the connection number
                            if (hostInfo.DisplayOsName == null)
                            {
                                hostInfo.DisplayOsName = string.Format("{0}", hostInfo.DisplayId);
                            }
                        }
                        else
                        {
                            // Current connection is unconnected and has not specified OS type
                            hostInfo.DisplayOsName = base.CoreWindow.Actual.TryFindResource("MPHostInfo:None") as string;
                        }

                        // Entries are added in index order, so position in the collection equals
                        // the host index used by DeviceConnectionFlowUpdate.
                        hostInfoCol.Add(hostInfo);
                    }
                }

                HostInfoCollection = hostInfoCol;
            }
        }

        public override void DeviceConnectionFlowUpdate(uint deviceId, uint unitId, bool bIsActive)
        {
            GarlanixTracer.TraceInformation(string.Format("Device2b369View.DeviceConnectionFlowUpdate() for device id {0:x} unit id {1:x}", deviceId, unitId));
            base.DeviceConnectionFlowUpdate(deviceId, unitId, bIsActive);

            // Acts only when the list holds exactly HostIdMax entries and a current host is known
            // (an index of -1 means none). It then changes IsActive on that one entry, leaving
            // IsSet and the other entries unchanged.
            if ((HostInfoCollection != null) && (HostInfoCollection.Count == (int)HostInfoID.HostIdMax) && (base.CoreWindow.Actual.HostInfo1815Dict[DEVICE_ID].current_host_index != -1))
            {
                HostInfoCollection[base.CoreWindow.Actual.HostInfo1815Dict[DEVICE_ID].current_host_index].IsActive = bIsActive;
            }

        }

        #endregion

        #region Commands Execute Methods
        private void FeatureTourCommandExecute()
        {
            // Starts the new-keyboard feature tour for this device and its extended id.
            CoreWindow.MainWindow_ShowOnboarding(OnboardingTutorials.FeatureTourNewKeyboard, DeviceId, ExtendedId, null);
        }

        #endregion
        #region Event Exec
        private void NZB_DeviceList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes the function-key device control; other keys are left unhandled
                // here.
                _fnKeyDeviceControl.Kill();
            }
        }
        #endregion
    }
}
