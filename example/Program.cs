// Connects to a reader (or the stand-in in stubs/ReaderStandIn), sets up Source_0 and reads back
// what it set. Usage: dotnet run --project example -- [host:port]

using System;
using com.renvolor.RFIDLibrary;

class Program
{
    static void Main(string[] args)
    {
        string address = args.Length > 0 ? args[0] : "127.0.0.1:1000";
        CAENRFIDReader reader = new CAENRFIDReader();
        reader.Connect(CAENRFIDPort.CAENRFID_TCP, address);
        try
        {
            CAENRFIDLogicalSource source = reader.GetSource("Source_0");
            source.AddReadPoint("Ant0");
            Console.WriteLine("Ant0 in Source_0: " + source.isReadPointPresent("Ant0"));
            source.SetReadCycle(3);
            Console.WriteLine("Read cycle: " + source.GetReadCycle());
        }
        finally
        {
            reader.Disconnect();
        }
    }
}
