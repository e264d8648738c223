/*
 * Tests that run PostToMgr against a pipe server that the test itself serves under the manager's
 * name. PostToMgr is static, so each ConnectedManager call replaces its writer and starts another
 * reader thread. One test checks the text of the outgoing requests, and the other checks how
 * incoming lines are split into the parts of Received.
 */
using FenleRix.Util;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace FenleRix.Tests
{
    public class PostToMgrTests
    {
        /// <summary>
        /// The server exists before Connect runs, so Connect's wait ends; it allows one instance,
        /// so the tests cannot share the pipe at the same time.
        /// </summary>
        private static NamedPipeServerStream ConnectedManager()
        {
            NamedPipeServerStream manager = new NamedPipeServerStream("FenleRixMgr", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            Task connect = Task.Run(PostToMgr.Connect);
            manager.WaitForConnection();
            // Waiting for Connect ensures the writer is set before any request is sent.
            connect.Wait();
            return manager;
        }

        [Fact]
        public void RequestsOfTheViewArriveAsLines()
        {
            using (NamedPipeServerStream manager = ConnectedManager())
            {
                // Ids go out in lowercase hex, for example 0x2b369 becomes "2b369" and 0x1a
                // becomes "1a"; the two string arguments are never written.
                PostToMgr.SendGetFnKeyCompatiblePair(0);
                PostToMgr.SendGetFnKeySupportedDevices();
                PostToMgr.SendGetFnKeyState(0x2b369, 1, "", "");
                PostToMgr.SendGetBacklightState(0x2b369, 1, "", "");
                PostToMgr.SendGet4531HostInfo(0x2b369);
                PostToMgr.SendGet1815HostInfo(0x2b369);
                PostToMgr.SendSetFnKeyState(0x2b369, 0x1a, true);

                StreamReader reader = new StreamReader(manager);
                Assert.Equal("GetFnKeyCompatiblePair 0", reader.ReadLine());
                Assert.Equal("GetFnKeySupportedDevices", reader.ReadLine());
                Assert.Equal("GetFnKeyState 2b369 1", reader.ReadLine());
                Assert.Equal("GetBacklightState 2b369 1", reader.ReadLine());
                Assert.Equal("Get4531HostInfo 2b369", reader.ReadLine());
                Assert.Equal("Get1815HostInfo 2b369", reader.ReadLine());
                Assert.Equal("SetFnKeyState 2b369 1a True", reader.ReadLine());
            }
            // The pipe is already disposed here, so this send must return without throwing.
            PostToMgr.SendSetFnKeyState(0x2b369, 0x1a, false);
        }

        [Fact]
        public void LinesOfTheManagerAreRaisedWithTheirParts()
        {
            // Take blocks until the reader thread adds a tuple.
            BlockingCollection<Tuple<string, uint, uint, bool, string>> received = new BlockingCollection<Tuple<string, uint, uint, bool, string>>();
            Action<string, uint, uint, bool, string> handler = (kind, deviceId, unitId, active, xml) => received.Add(Tuple.Create(kind, deviceId, unitId, active, xml));
            PostToMgr.Received += handler;
            try
            {
                using (NamedPipeServerStream manager = ConnectedManager())
                {
                    StreamWriter writer = new StreamWriter(manager) { AutoFlush = true };
                    writer.WriteLine("HostSwitch 2b369 1a True <HostSwitchInfo><cookies><unsignedShort>12</unsignedShort></cookies></HostSwitchInfo>");
                    // This line has only four words, so the XML part is raised as null.
                    writer.WriteLine("ConnectionFlow 2b369 1 False");

                    Assert.Equal(Tuple.Create("HostSwitch", 0x2b369u, 0x1au, true, "<HostSwitchInfo><cookies><unsignedShort>12</unsignedShort></cookies></HostSwitchInfo>"), received.Take());
                    Assert.Equal(Tuple.Create("ConnectionFlow", 0x2b369u, 1u, false, (string)null), received.Take());
                }
            }
            finally
            {
                // Received is static, so the handler would outlive the test without this.
                PostToMgr.Received -= handler;
            }
        }
    }
}
