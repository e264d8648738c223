/*
 * Base control for every device view, which the core window creates, reports device arrivals to
 * and forwards manager updates to. A derived view must assign the Base* element properties before
 * any handler runs, because the handlers use them without null checks. With separated tab
 * contents, a tab switch runs in order: DeviceTab_Changed disables the tab control and fades out
 * the shown content, FadeOut_Completed hides it and fades in the selected one, and
 * FadeIn_Completed enables the control again. A key click opens the Fn-key popup and shows a
 * shade; a click on the shade closes the popup, and the popup's Closed handler hides the shade.
 */
using FenleRix.IPC.Messages;
using FenleRix.IPC.Types;
using FenleRix.PopupWindows;
using FenleRix.Util;
using FenleRix.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FenleRix.Controls
{
    /// <summary>
    /// The base of every device view: what the core window calls, and the handlers that the views' XAML names.
    /// </summary>
    public class DeviceBase : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the collection starts as null until a view or binding
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty HostInfoCollectionProperty = DependencyProperty.Register(
            nameof(HostInfoCollection), typeof(ObservableCollection<CustomHostInfoObject>), typeof(DeviceBase));

        /// <summary>
        /// Each view owns one popup, created with the view; its Closed handler is attached in the
        /// parameterless constructor.
        /// </summary>
        protected readonly FnKeyDeviceControl _fnKeyDeviceControl = new FnKeyDeviceControl();
        /// <summary>
        /// Set only from the start of a fade-out until the first FadeOut_Completed; null at all
        /// other times.
        /// </summary>
        private FrameworkElement _fadingOut;

        public DeviceBase()
        {
            // Runs however the popup closes, including through Kill, so the shade cannot stay up;
            // BaseDeviceTabShade is read at that moment and must be assigned by then.
            _fnKeyDeviceControl.Closed += (sender, e) => BaseDeviceTabShade.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Chains to this() so this constructor also attaches the popup's Closed handler.
        /// </summary>
        public DeviceBase(ICoreUI parent, uint devId, DeviceType type, uint extId) : this()
        {
            CoreWindow = parent;
            DeviceId = devId;
            DeviceType = type;
            ExtendedId = extId;
        }

        public ICoreUI CoreWindow { get; }
        public uint DeviceId { get; }
        public DeviceType DeviceType { get; }
        public uint ExtendedId { get; }
        /// <summary>
        /// Stays 0 until a matching DeviceArrived call; it is sent with the Fn-key state.
        /// </summary>
        public uint UnitId { get; set; }

        public Grid BasePresentationGrid { get; set; }
        public Image BaseProductImage { get; set; }
        public Border BaseDeviceTabShade { get; set; }
        public TabControl BaseDeviceTabControl { get; set; }
        public TabItem BaseFirstTabItem { get; set; }
        public FrameworkElement BaseFirstTabContent { get; set; }
        public TabItem BaseSecondTabItem { get; set; }
        public FrameworkElement BaseSecondTabContent { get; set; }
        public bool BaseIsTabContentSeparated { get; set; }
        public DeviceAppProfileControl BaseAppProfStripPanel { get; set; }
        /// <summary>
        /// Returns the application's merged dictionaries, so changes affect every window, not only
        /// this view.
        /// </summary>
        public Collection<ResourceDictionary> BaseDictionaries => Application.Current.Resources.MergedDictionaries;

        public bool IsFeatureTourButtonVisible { get; set; }
        public ICommand FeatureTourCommand { get; set; }

        public ObservableCollection<CustomHostInfoObject> HostInfoCollection
        {
            get { return (ObservableCollection<CustomHostInfoObject>)GetValue(HostInfoCollectionProperty); }
            set { SetValue(HostInfoCollectionProperty, value); }
        }

        /// <summary>
        /// Always starts on the first tab content, whatever fromDevSel is.
        /// </summary>
        public virtual void AddedToView(bool fromDevSel)
        {
            BaseFirstTabContent.Visibility = Visibility.Visible;
            BaseSecondTabContent.Visibility = Visibility.Collapsed;
        }

        public virtual void DeviceArrived(DeviceArrivedEventArgs e)
        {
            // The core window passes every arrival to every view, so only the view with the same
            // id takes the unit id; for example, an arrival with device 0x2b369 and unit 0x1a sets
            // UnitId to 0x1a on that view only.
            if (e.DeviceId == DeviceId)
            {
                UnitId = e.UnitId;
            }
        }

        /// <summary>
        /// Empty hook for overrides; the core window calls it on every view for every host update,
        /// so an override has to check deviceId itself.
        /// </summary>
        public virtual void DeviceHostInfoUpdate(uint deviceId, uint unitId, bool bIsActive)
        {
        }

        public virtual void DeviceConnectionFlowUpdate(uint deviceId, uint unitId, bool bIsActive)
        {
        }

        /// <summary>
        /// Uses visibility alone: if the first content is not Visible, the second counts as shown.
        /// </summary>
        private FrameworkElement ShownTabContent => BaseFirstTabContent.Visibility == Visibility.Visible ? BaseFirstTabContent : BaseSecondTabContent;

        /// <summary>
        /// Maps only the second tab item to the second content; any other selection maps to the
        /// first.
        /// </summary>
        private FrameworkElement SelectedTabContent => BaseDeviceTabControl.SelectedItem == BaseSecondTabItem ? BaseSecondTabContent : BaseFirstTabContent;

        protected void DeviceTab_Changed(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested inside the tabs, so the
            // OriginalSource check skips those; disabling the tab control blocks a second switch
            // while the fade runs.
            if (BaseIsTabContentSeparated && e.OriginalSource == BaseDeviceTabControl && SelectedTabContent != ShownTabContent)
            {
                BaseDeviceTabControl.IsEnabled = false;
                _fadingOut = ShownTabContent;
                ((Storyboard)FindResource("FadeOutStoryboard")).Begin(_fadingOut);
            }
        }

        /// <summary>
        /// Comes once for each animation of the fade-out: only the first one switches the content.
        /// </summary>
        protected void FadeOut_Completed(object sender, EventArgs e)
        {
            if (_fadingOut != null)
            {
                _fadingOut.Visibility = Visibility.Collapsed;
                _fadingOut = null;
                // Read again here; the selection cannot have changed because the tab control stays
                // disabled during the fade.
                SelectedTabContent.Visibility = Visibility.Visible;
                ((Storyboard)FindResource("FadeInStoryboard")).Begin(SelectedTabContent);
            }
        }

        protected void FadeIn_Completed(object sender, EventArgs e)
        {
            // Ends the switch sequence that DeviceTab_Changed started.
            BaseDeviceTabControl.IsEnabled = true;
        }

        protected void ProgramControl_Click(object sender, RoutedEventArgs e)
        {
            // The device list is the one the core window received last, an empty array until the
            // manager sends one; sender must be a UIElement, because it becomes the popup's
            // placement target.
            _fnKeyDeviceControl.Open((UIElement)sender, CoreWindow.Actual.FnKeySupportedDevices);
            BaseDeviceTabShade.Visibility = Visibility.Visible;
        }

        protected void DeviceTabShade_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closing the popup raises its Closed event, which collapses the shade.
            _fnKeyDeviceControl.Kill();
        }

        protected void ZoomButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Zoom((UIElement)sender, 1.2);
        }

        protected void ZoomButton_MouseLeave(object sender, MouseEventArgs e)
        {
            Zoom((UIElement)sender, 1);
        }

        private static void Zoom(UIElement key, double scale)
        {
            // A centred origin makes the 1.2 scale grow the key equally on all sides; each call
            // replaces any existing RenderTransform.
            key.RenderTransformOrigin = new Point(0.5, 0.5);
            key.RenderTransform = new ScaleTransform(scale, scale);
        }

        protected void FnKeyState_Checked(object sender, RoutedEventArgs e)
        {
            // Comparing with true turns an indeterminate (null) state into false.
            PostToMgr.SendSetFnKeyState(DeviceId, UnitId, ((CheckBox)sender).IsChecked == true);
        }
    }
}
