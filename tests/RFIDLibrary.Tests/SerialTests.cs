using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;

namespace RFIDLibrary.Tests
{
    /// <summary>
    /// Serial and USB readers reached through a pseudo-terminal that socat bridges to the
    /// stand-in's TCP port. The library keeps a port name as written only when it holds "dev".
    /// </summary>
    public class SerialTests : IDisposable
    {
        private readonly StandInReader standIn = StandInReader.Start("127.0.0.1", 0);
        private readonly string link = Path.Combine(Path.GetTempPath(), "rfid-dev-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;

        public SerialTests()
        {
            socat = Process.Start("socat", "pty,raw,echo=0,link=" + link + " tcp:127.0.0.1:" + standIn.Port);
            for (int i = 0; i < 100 && !File.Exists(link); i++)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            standIn.Dispose();
        }

        [Theory]
        [InlineData(CAENRFIDPort.CAENRFID_RS232)]
        [InlineData(CAENRFIDPort.CAENRFID_USB)]
        public void ConnectsThroughASerialPort(CAENRFIDPort port)
        {
            CAENRFIDReader reader = new CAENRFIDReader();
            reader.Connect(port, link + ":115200:N:8:1");
            CAENRFIDLogicalSource source = reader.GetSource("Source_0");
            source.SetReadCycle(7);
            Assert.Equal(7, source.GetReadCycle());
            Assert.Equal(2, source.InventoryTag().Length);
            reader.Disconnect();
        }
    }
}
