// Connects to a reader (or the stand-in in stubs/ReaderStandIn), sets up Source_0, reads back
// what it set, then runs an inventory and reads the start of each tag's TID bank.
// Usage: dotnet run --project example -- [address] [tcp|rs232|usb]
// The address is host:port for TCP, port[:baud] for RS232 and USB.

using System;
using com.renvolor.RFIDLibrary;

class Program
{
    static void Main(string[] args)
    {
        string address = args.Length > 0 ? args[0] : "127.0.0.1:1000";
        CAENRFIDPort port = CAENRFIDPort.CAENRFID_TCP;
        if (args.Length > 1)
            port = (CAENRFIDPort)Enum.Parse(typeof(CAENRFIDPort), "CAENRFID_" + args[1].ToUpperInvariant());
        CAENRFIDReader reader = new CAENRFIDReader();
        reader.Connect(port, address);
        try
        {
            CAENRFIDLogicalSource source = reader.GetSource("Source_0");
            source.AddReadPoint("Ant0");
            Console.WriteLine("Ant0 in Source_0: " + source.isReadPointPresent("Ant0"));
            source.SetReadCycle(3);
            Console.WriteLine("Read cycle: " + source.GetReadCycle());

            CAENRFIDTag[] tags = source.InventoryTag() ?? new CAENRFIDTag[0];
            Console.WriteLine("Tags found: " + tags.Length);
            foreach (CAENRFIDTag tag in tags)
            {
                byte[] tid = source.ReadTagData_EPC_C1G2(tag, (short)CAENRFIDTag.MemBanks.TID, 0, 4);
                Console.WriteLine("EPC " + Convert.ToHexString(tag.GetId()) + "  TID " + Convert.ToHexString(tid) + "...");
            }
        }
        finally
        {
            reader.Disconnect();
        }
    }
}
