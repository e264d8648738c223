// A stand-in for the FenleRix manager service, which talks to the devices and can't be had here.
// It serves the pipe FenleRixMgr to one UI at a time with the devices of devices.xml, prints each request,
// and passes each line typed on its console to the UI as it is (ConnectionFlow, DeviceArrived).
using System.IO.Pipes;
using System.Xml.Linq;

XElement[] devices = XElement.Load(Path.Combine(AppContext.BaseDirectory, "devices.xml")).Elements("Device").ToArray();
TextWriter ui = null;
new Thread(() =>
{
    string typed;
    while ((typed = Console.ReadLine()) != null)
    {
        ui?.WriteLine(typed);
    }
}) { IsBackground = true }.Start();

while (true)
{
    using NamedPipeServerStream pipe = new NamedPipeServerStream("FenleRixMgr", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
    pipe.WaitForConnection();
    TextWriter writer = TextWriter.Synchronized(new StreamWriter(pipe) { AutoFlush = true });
    ui = writer;
    try
    {
        foreach (XElement device in devices)
        {
            writer.WriteLine($"DeviceArrived {device.Attribute("id").Value} {device.Attribute("unit").Value} True");
        }
        StreamReader reader = new StreamReader(pipe);
        string request;
        while ((request = reader.ReadLine()) != null)
        {
            Console.WriteLine(request);
            string[] words = request.Split(' ');
            XElement device = devices.FirstOrDefault(d => words.Length > 1 && d.Attribute("id").Value == words[1]);
            void Answer(string kind, string type) => writer.WriteLine($"{kind} {words[1]} {device.Attribute("unit").Value} True {device.Element(type).ToString(SaveOptions.DisableFormatting)}");
            switch (words[0])
            {
                case "Get1815HostInfo" when device != null:
                    Answer("HostInfo1815", "HostsInfo1815");
                    Answer("HostSwitch", "HostSwitchInfo");
                    break;
                case "Get4531HostInfo" when device != null:
                    Answer("HostInfo4531", "HostsInfo4531");
                    break;
                case "GetFnKeySupportedDevices":
                    XElement names = new XElement("ArrayOfString", devices.Select(d => new XElement("string", d.Attribute("name").Value)));
                    writer.WriteLine("FnKeySupportedDevices 0 0 True " + names.ToString(SaveOptions.DisableFormatting));
                    break;
            }
        }
    }
    catch (IOException)
    {
    }
    ui = null;
}
