/*
 * Core window that takes manager lines from PostToMgr, moves them to the UI thread and dispatches
 * them by kind in ManagerLine. The first arrival of a device id loads that device's view type by
 * name, shows it and makes it the data context; any later arrival of a known id goes to all views.
 * Host lines are deserialized into dictionaries keyed by device id before every view is told, so
 * the views can read the new record from the window they reach through ICoreUI.
 */
using Calbelia.Non_Overlay_DLL.Messages;
using FenleRix.Constants;
using FenleRix.Controls;
using FenleRix.IPC.Messages;
using FenleRix.Models;
using FenleRix.Util;
using RepackedFeatures.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;

namespace FenleRix
{
    /// <summary>
    /// The core window: shows the view of the device that arrived last and hands the manager's lines to the views.
    /// </summary>
    public partial class MainWindow : Window, ICoreUI
    {
        /// <summary>
        /// One view per device id, added on first arrival and never removed.
        /// </summary>
        private readonly List<DeviceBase> _views = new List<DeviceBase>();

        public MainWindow()
        {
            InitializeComponent();
            // Received is raised on the pipe's reading thread, so BeginInvoke queues the work to
            // the UI thread without blocking the reader.
            PostToMgr.Received += (kind, deviceId, unitId, active, xml) =>
                Dispatcher.BeginInvoke(new Action(() => ManagerLine(kind, deviceId, unitId, active, xml)));
            // Connect blocks until the manager's pipe exists, so it runs on a pool thread;
            // requests sent before it connects are dropped, because the writer is still null.
            Task.Run(() => PostToMgr.Connect());
        }

        public MainWindow Actual => this;
        public Dictionary<uint, HostsInfo1815> HostInfo1815Dict { get; } = new Dictionary<uint, HostsInfo1815>();
        public Dictionary<uint, HostsInfo4531> HostInfo4531Dict { get; } = new Dictionary<uint, HostsInfo4531>();
        public Dictionary<uint, HostSwitchInfo> HostSwitchDict { get; } = new Dictionary<uint, HostSwitchInfo>();
        public string[] FnKeySupportedDevices { get; private set; } = new string[0];

        public void MainWindow_ShowOnboarding(OnboardingTutorials tutorial, uint deviceId, uint extId, Action onClosed)
        {
            // For example, the title reads "FeatureTourNewKeyboard 2b369"; ShowDialog blocks until
            // the tour closes, and onClosed then runs from the Closed handler.
            Window tour = new Window { Owner = this, Title = string.Format("{0} {1:x}", tutorial, deviceId), Width = 480, Height = 320 };
            tour.Closed += (sender, e) => onClosed?.Invoke();
            tour.ShowDialog();
        }

        private void ManagerLine(string kind, uint deviceId, uint unitId, bool active, string xml)
        {
            switch (kind)
            {
                case "DeviceArrived":
                    DeviceArrivedEventArgs args = new DeviceArrivedEventArgs { DeviceId = deviceId, UnitId = unitId };
                    // A known id means the view already exists, so the arrival only updates unit
                    // ids.
                    if (_views.Any(v => v.DeviceId == deviceId))
                    {
                        _views.ForEach(v => v.DeviceArrived(args));
                        break;
                    }
                    // For device 0x2b369 this resolves "FenleRix.Views.Device2b369View" from
                    // assembly Device2b369; if the type cannot be found, GetType returns null and
                    // the arrival is ignored.
                    Type viewType = Type.GetType(string.Format("FenleRix.Views.Device{0:x}View, Device{0:x}", deviceId));
                    if (viewType != null)
                    {
                        // The view type needs a public constructor that takes the window, the
                        // device id and a uint, which is passed as 0.
                        DeviceBase view = (DeviceBase)Activator.CreateInstance(viewType, this, deviceId, 0u);
                        _views.Add(view);
                        DeviceHost.Content = view;
                        DataContext = view;
                        // DeviceArrived runs before AddedToView so the view has its UnitId before
                        // it starts showing.
                        view.DeviceArrived(args);
                        view.AddedToView(false);
                    }
                    break;
                case "HostInfo1815":
                    // Replaces the device's earlier record; XML that does not match the type makes
                    // XmlSerializer throw on the UI thread.
                    HostInfo1815Dict[deviceId] = Read<HostsInfo1815>(xml);
                    _views.ForEach(v => v.DeviceHostInfoUpdate(deviceId, unitId, active));
                    break;
                case "HostInfo4531":
                    HostInfo4531Dict[deviceId] = Read<HostsInfo4531>(xml);
                    _views.ForEach(v => v.DeviceHostInfoUpdate(deviceId, unitId, active));
                    break;
                case "HostSwitch":
                    HostSwitchDict[deviceId] = Read<HostSwitchInfo>(xml);
                    _views.ForEach(v => v.DeviceHostInfoUpdate(deviceId, unitId, active));
                    break;
                case "ConnectionFlow":
                    _views.ForEach(v => v.DeviceConnectionFlowUpdate(deviceId, unitId, active));
                    break;
                case "FnKeySupportedDevices":
                    FnKeySupportedDevices = Read<string[]>(xml);
                    break;
            }
        }

        private static T Read<T>(string xml) => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }
}
