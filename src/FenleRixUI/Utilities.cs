/*
 * A command that can always execute, a wrapper over Trace, and a reader of the Windows version.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;

namespace Calbelia.Windows.Input
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Handlers are never stored, because CanExecute never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}

namespace GarlanixUIUtilities
{
    public static class GarlanixTracer
    {
        public static void TraceInformation(string message) => Trace.TraceInformation(message);
    }
}

namespace GarlanixUIUtilities.Helpers
{
    public static class OsVersionHelper
    {
        /// <summary>
        /// Windows major.minor from the registry: Environment.OSVersion says 6.2 to a program without a manifest.
        /// </summary>
        public static double getDoubleOsVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                object major = key.GetValue("CurrentMajorVersionNumber");
                // With major 10 and minor 0, the string "10.0" gives 10.0; without the major value
                // it falls back to the CurrentVersion string. The invariant culture makes '.' the
                // decimal point under any user locale.
                return double.Parse(major != null ? major + "." + key.GetValue("CurrentMinorVersionNumber") : (string)key.GetValue("CurrentVersion"), CultureInfo.InvariantCulture);
            }
        }
    }
}
