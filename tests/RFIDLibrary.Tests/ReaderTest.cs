using System;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;

// Tests run one at a time, since one of them counts what the whole process allocates.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RFIDLibrary.Tests
{
    /// <summary>
    /// Starts a reader stand-in on a free local port and connects a reader to it over TCP.
    /// </summary>
    public abstract class ReaderTest : IDisposable
    {
        protected readonly StandInReader StandIn;
        protected readonly CAENRFIDReader Reader = new CAENRFIDReader();
        protected readonly CAENRFIDLogicalSource Source;

        protected ReaderTest()
        {
            StandIn = StandInReader.Start("127.0.0.1", 0);
            Reader.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.1:" + StandIn.Port);
            Source = Reader.GetSource("Source_0");
        }

        public void Dispose()
        {
            Reader.Dispose();
            StandIn.Dispose();
        }
    }
}
