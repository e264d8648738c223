/*
 * Empty control subclasses that give XAML distinct types to name and style.
 */
using System.Windows.Controls;

namespace FenleRix.Controls
{
    public class TravaNonZoomButton : Button
    {
    }

    public class DeviceAppProfileControl : UserControl
    {
    }
}
