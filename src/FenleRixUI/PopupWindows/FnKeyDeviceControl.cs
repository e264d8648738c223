using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenleRix.PopupWindows
{
    /// <summary>
    /// The list of the Fn-key devices, opened below a key of the device view.
    /// </summary>
    public class FnKeyDeviceControl : Popup
    {
        public FnKeyDeviceControl()
        {
            Child = new ListBox();
        }

        /// <summary>
        /// The list is replaced on every opening. The popup is placed below the key, Popup's
        /// default placement.
        /// </summary>
        public void Open(UIElement key, IEnumerable<string> devices)
        {
            ((ListBox)Child).ItemsSource = devices;
            PlacementTarget = key;
            IsOpen = true;
        }

        public void Kill()
        {
            // Setting IsOpen to false raises Closed, which hides the view's shade.
            IsOpen = false;
        }
    }
}
