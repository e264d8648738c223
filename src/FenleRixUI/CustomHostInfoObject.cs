/*
 * Bindable host entry for a view's HostInfoCollection, holding display values and raw host
 * records. Only IsActive raises PropertyChanged, and it raises it on every set, even when the
 * value is unchanged; bindings to the other properties do not update after they are set.
 */
using Calbelia.Non_Overlay_DLL.Messages;
using RepackedFeatures.Messages;
using System.ComponentModel;

namespace FenleRix.ViewModels
{
    public class CustomHostInfoObject : INotifyPropertyChanged
    {
        private bool _isActive;

        public event PropertyChangedEventHandler PropertyChanged;

        public uint DisplayId { get; set; }
        public ushort CookieVal { get; set; }
        public HostInfo1815 Hi1815 { get; set; }
        public HostInfo4531 Hi4531 { get; set; }
        public string DisplayHostName { get; set; }
        public string DisplayOsName { get; set; }
        public string BusType { get; set; }
        public bool IsSet { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
            }
        }
    }
}
