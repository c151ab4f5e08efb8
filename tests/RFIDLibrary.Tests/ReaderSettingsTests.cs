/*
 * Checks reader-wide settings over TCP against the reader that ReaderTest starts on a local port.
 * It covers RF, regulation, channel and protocol values read back after being set, refused values,
 * antenna status and matching, and network, serial, I/O and clock settings. It also covers the
 * admin password. xUnit builds a new instance for each test, so each test gets its own freshly
 * started peer and connection. Each can therefore rely on starting values such as the ETSI_302208
 * regulation.
 */
using System;
using com.renvolor.RFIDLibrary;
using Xunit;

namespace RFIDLibrary.Tests
{
    public class ReaderSettingsTests : ReaderTest
    {
        [Fact]
        public void RfSettingsRoundTrip()
        {
            Reader.SetBitRate(CAENRFIDBitRate.PR_ASK_M4_TX40RX250);
            Reader.SetRFRegulation(CAENRFIDRFRegulations.FCC_US);
            Reader.SetRFChannel(12);
            Reader.SetFHSSMode(1);
            Reader.SetQ_EPC_C1G2(7);
            Assert.Equal(CAENRFIDRFRegulations.FCC_US, Reader.GetRFRegulation());
            Assert.Equal(12, Reader.GetRFChannel());
            Assert.Equal(1, Reader.GetFHSSMode());
            Assert.Equal(7, Reader.GetQ_EPC_C1G2());
#pragma warning disable 0618
            Reader.SetLBTMode(2);
            Assert.Equal(2, Reader.GetLBTMode());
            // SetLBTMode(2) is expected to change what GetFHSSMode returns as well, from the 1 set
            // above to 2.
            Assert.Equal(2, Reader.GetFHSSMode());
            // Tags are read on the carrier of the channel set.
            ulong frequency = (ulong)CAENRFIDLogicalSource.InventoryFlag.FREQUENCY;
            // With the FREQUENCY flag each tag carries its frequency: 902750 plus 500 per channel,
            // so channel 12 gives 902750 + 6000 = 908750.
            Assert.Equal(902750 + 12 * 500, Source.InventoryTag(new byte[0], 0, 0, frequency)[0].GetFrequency());

            Reader._RFControl(0);
            // With RF off the inventory finds nothing and returns null, not an empty array; RF is
            // switched back on before the protocol checks.
            Assert.Null(Source.InventoryTag());
            Reader._RFControl(1);
#pragma warning restore 0618
            Reader.SetProtocol(CAENRFIDProtocol.CAENRFID_ISO18000_6b);
            // Under ISO18000-6B the EPC C1G2 tags are not found; back on EPC C1G2, both tags come
            // back.
            Assert.Null(Source.InventoryTag());
            Reader.SetProtocol(CAENRFIDProtocol.CAENRFID_EPC_C1G2);
            Assert.Equal(2, Source.InventoryTag().Length);
        }

        [Fact]
        public void AValueOutOfRangeIsRefused()
        {
            CAENRFIDException error = Assert.Throws<CAENRFIDException>(() => Reader.SetRFRegulation((CAENRFIDRFRegulations)29));
            Assert.Contains("Bad Parameter's value", error.Message);
            Assert.Throws<CAENRFIDException>(() => Reader.SetRFChannel(4));
            // Neither refused call changed the setting: the regulation is still the starting
            // ETSI_302208, and channel 4 is refused under it.
            Assert.Equal(CAENRFIDRFRegulations.ETSI_302208, Reader.GetRFRegulation());
        }

        [Fact]
        public void AntennasReportTheirStatusAndMatch()
        {
            Assert.Equal(CAENRFIDReadPointStatus.STATUS_GOOD, Reader.GetReadPointStatus("Ant0"));
            Assert.Equal(CAENRFIDReadPointStatus.STATUS_POOR, Reader.GetReadPointStatus("Ant2"));
            Assert.Equal(CAENRFIDReadPointStatus.STATUS_BAD, Reader.GetReadPointStatus("Ant3"));
            // Matching Ant2 returns 1.8, compared to three decimal places, and lifts its status
            // from poor to good.
            Assert.Equal(1.8f, Reader.MatchReadPointImpedance("Ant2"), 3);
            Assert.Equal(CAENRFIDReadPointStatus.STATUS_GOOD, Reader.GetReadPointStatus("Ant2"));
            Assert.Equal(1.1f, Reader.MatchReadPointImpedance("Ant1", CAENRFIDMatchingParams.RPCMATCHRFALG, 5), 3);
        }

        [Fact]
        public void AnUnknownReadPointIsRefused()
        {
            CAENRFIDException error = Assert.Throws<CAENRFIDException>(() => Reader.GetReadPointStatus("Ant7"));
            Assert.Contains("Bad ReadPoint", error.Message);
            Assert.Throws<CAENRFIDException>(() => Reader.MatchReadPointImpedance("Ant7"));
        }

        [Fact]
        public void NetworkSerialIoAndClockSettings()
        {
            Reader.SetNetwork("10.1.2.3", "255.255.0.0", "10.1.0.1");
            CAENRFIDNetworkInfo network = Reader.GetNetwork();
            // The three strings read back exactly as written; an address with only three parts is
            // refused.
            Assert.Equal(new[] { "10.1.2.3", "255.255.0.0", "10.1.0.1" }, new[] { network.Address, network.Netmask, network.Gateway });
            Assert.Throws<CAENRFIDException>(() => Reader.SetNetwork("10.1.2", "255.255.0.0", "10.1.0.1"));

            Reader.SetRS232(57600, 8, 1, CAENRFIDRS232Constants.CAENRS232_Parity_None, CAENRFIDRS232Constants.CAENRFID_RS232_FlowControl_None);
            Reader.SetRS232WithPersistence(9600, 7, 2, CAENRFIDRS232Constants.CAENRS232_Parity_Even, CAENRFIDRS232Constants.CAENRFID_RS232_FlowControl_Hardware, true);
            // Baud 12345 is refused while 57600 and 9600 are accepted.
            Assert.Throws<CAENRFIDException>(() => Reader.SetRS232(12345, 8, 1, CAENRFIDRS232Constants.CAENRS232_Parity_None, CAENRFIDRS232Constants.CAENRFID_RS232_FlowControl_None));

            Reader.SetIODIRECTION(0x5);
            Assert.Equal(0x5, Reader.GetIODirection());

            Reader.SetDateTime("2030-06-01 12:00:00");
            // Tags read after SetDateTime carry timestamps from the new clock, so their year is
            // 2030.
            Assert.Equal(2030, Source.InventoryTag()[0].GetTimeStamp().Year);
            Assert.Contains("Invalid Time", Assert.Throws<CAENRFIDException>(() => Reader.SetDateTime("tomorrow")).Message);
#pragma warning disable 0618
            // There is no assertion here: the call only has to succeed.
            Reader.SetReaderOptions(1);
#pragma warning restore 0618
        }

        [Fact]
        public void AdminPasswordGuardsSettingsUntilLogin()
        {
            Reader.SetAdminPassword(4321);
            // Once an admin password is set, a settings change fails until DoLogin is given the
            // same number.
            Assert.Throws<CAENRFIDException>(() => Reader.SetNetwork("10.1.2.3", "255.255.0.0", "10.1.0.1"));
            CAENRFIDException error = Assert.Throws<CAENRFIDException>(() => Reader.DoLogin(1234));
            Assert.Contains("Insufficient Privileges", error.Message);
            Reader.DoLogin(4321);
            Reader.SetNetwork("10.1.2.3", "255.255.0.0", "10.1.0.1");
            Reader.DoLogout();
            // After DoLogout, changing the password is refused too, so that change also needs a
            // login.
            Assert.Throws<CAENRFIDException>(() => Reader.SetAdminPassword(0));
        }

        [Fact]
        public void ChargeDeviceIsSwitched()
        {
            Source.R1175OChargeDevice(CAENRFIDR1175OReaderConstants.CHARGETYPE_DEV_IOS_HIGH, 1);
            Source.R1175OChargeDevice(CAENRFIDR1175OReaderConstants.CHARGETYPE_DEV_IOS_HIGH, 0);
            // Switching the IOS high charge type on and off is accepted; value 2 with
            // CHARGETYPE_R1175O is refused.
            Assert.Throws<CAENRFIDException>(() => Source.R1175OChargeDevice(CAENRFIDR1175OReaderConstants.CHARGETYPE_R1175O, 2));
        }
    }
}
