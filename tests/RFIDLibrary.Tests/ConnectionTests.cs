using System.Net;
using System.Net.Sockets;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;

namespace RFIDLibrary.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectsCallsAndDisconnectsOverTcp()
        {
            using (StandInReader standIn = StandInReader.Start("127.0.0.1", 0))
            {
                CAENRFIDReader reader = new CAENRFIDReader();
                reader.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.1:" + standIn.Port);
                Assert.Equal(1, reader.GetSource("Source_0").GetReadCycle());
                reader.Disconnect();
                reader.Dispose();
            }
        }

        [Fact]
        public void ConnectToAClosedPortFails()
        {
            // Binding port 0 and stopping at once gives a port that was free a moment ago, so
            // nothing answers on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            CAENRFIDException error = Assert.Throws<CAENRFIDException>(
                () => new CAENRFIDReader().Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.1:" + port));
            Assert.Contains("Tcp Connect Failed", error.Message);
        }
    }
}
