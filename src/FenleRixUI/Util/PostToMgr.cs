using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace FenleRix.Util
{
    /// <summary>
    /// The link to the manager service over the pipe FenleRixMgr: one message a line, ids in lowercase hex.
    /// </summary>
    public static class PostToMgr
    {
        /// <summary>
        /// Null until Connect has finished. Send drops anything sent before then.
        /// </summary>
        private static StreamWriter _writer;

        /// <summary>
        /// A line from the manager, raised on the reading thread: kind, device id, unit id, active flag and XML (null when none).
        /// </summary>
        public static event Action<string, uint, uint, bool, string> Received;

        /// <summary>
        /// Waits until the manager's pipe is there, then reads its lines on a background thread.
        /// </summary>
        public static void Connect()
        {
            // "." is the local machine; Connect without a timeout waits indefinitely.
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", "FenleRixMgr", PipeDirection.InOut, PipeOptions.Asynchronous);
            pipe.Connect();
            StreamReader reader = new StreamReader(pipe);
            _writer = new StreamWriter(pipe) { AutoFlush = true };
            // A background thread, so it does not keep the process alive.
            new Thread(() =>
            {
                string line;
                // ReadLine returns null once the manager closes the pipe; the thread then ends and
                // never reconnects.
                while ((line = reader.ReadLine()) != null)
                {
                    // Splits into at most five parts, so spaces inside the XML survive:
                    // "HostSwitch 2b369 1a True <x a='1'/>" gives an xml of "<x a='1'/>". A line
                    // of fewer than four words, non-hex ids or a flag other than True/False throws
                    // here.
                    string[] words = line.Split(new[] { ' ' }, 5);
                    Received?.Invoke(words[0], Convert.ToUInt32(words[1], 16), Convert.ToUInt32(words[2], 16), bool.Parse(words[3]), words.Length > 4 ? words[4] : null);
                }
            }) { IsBackground = true }.Start();
        }

        public static void SendGet1815HostInfo(uint deviceId) => Send("Get1815HostInfo {0:x}", deviceId);

        public static void SendGet4531HostInfo(uint deviceId) => Send("Get4531HostInfo {0:x}", deviceId);

        public static void SendGetFnKeyState(uint deviceId, uint unitId, string arg1, string arg2) => Send("GetFnKeyState {0:x} {1:x}", deviceId, unitId);

        public static void SendGetBacklightState(uint deviceId, uint unitId, string arg1, string arg2) => Send("GetBacklightState {0:x} {1:x}", deviceId, unitId);

        public static void SendGetFnKeyCompatiblePair(int number) => Send("GetFnKeyCompatiblePair {0}", number);

        public static void SendGetFnKeySupportedDevices() => Send("GetFnKeySupportedDevices");

        /// <summary>
        /// A bool formats as True or False.
        /// </summary>
        public static void SendSetFnKeyState(uint deviceId, uint unitId, bool state) => Send("SetFnKeyState {0:x} {1:x} {2}", deviceId, unitId, state);

        /// <summary>
        /// Drops the request when the manager has closed the pipe.
        /// </summary>
        private static void Send(string format, params object[] args)
        {
            try
            {
                // AutoFlush sends each line at once. An IOException means the pipe is closed.
                _writer?.WriteLine(format, args);
            }
            catch (IOException)
            {
            }
        }
    }
}
