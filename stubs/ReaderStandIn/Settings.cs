// Part of the reader stand-in (see ReaderStandIn.cs): the reader's own settings (RF, antennas,
// network, serial port, IO, clock, options, access and charging).

using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

// Some settings are kept as the reader keeps them, though no command reads them back.
#pragma warning disable 0414

namespace ReaderStandIn
{
    public partial class StandInReader
    {
        private short linkProfile = 1;
        private int protocol = 3;
        private short regulation;
        private short channel;
        private short lbtMode;
        private bool rfOn = true;
        private short readerQ = 4;
        private int ioDirection;
        private short options;
        private TimeSpan clockOffset;
        private string[] network = { "192.168.0.2", "255.255.255.0", "192.168.0.1" };
        private int[] serial = { 115200, 8, 1, 0, 0 };
        private bool serialPersistent;
        private short chargeType, chargeOn;
        private int adminPassword;
        private readonly HashSet<Connection> loggedIn = new HashSet<Connection>();

        // The standing wave ratio of each antenna: below 2 reads as good, below 3 as poor, else
        // bad. Ant3 is left unconnected.
        private readonly Dictionary<string, float> vswr = new Dictionary<string, float>
        {
            { "Ant0", 1.2f }, { "Ant1", 1.4f }, { "Ant2", 2.6f }, { "Ant3", 12f }
        };

        // Channel plans the stand-in knows (first carrier in kHz, spacing, channels); other
        // regulations use the first one.
        private static readonly Dictionary<int, int[]> ChannelPlans = new Dictionary<int, int[]>
        {
            { 0, new[] { 865700, 600, 4 } },   // ETSI 302 208
            { 1, new[] { 865100, 200, 15 } },  // ETSI 300 220
            { 2, new[] { 902750, 500, 50 } }   // FCC
        };

        private int[] Plan
        {
            get { return ChannelPlans.ContainsKey(regulation) ? ChannelPlans[regulation] : ChannelPlans[0]; }
        }

        // The carrier frequency in kHz, reported with each tag when asked for.
        private int Frequency
        {
            get { return Plan[0] + Plan[1] * channel; }
        }

        /// <summary>
        /// Stores a setting when its value lies in the range the stand-in keeps.
        /// </summary>
        private static short Store<T>(T value, bool valid, ref T setting)
        {
            if (!valid)
                return Status.BadParameterValue;
            setting = value;
            return Status.OK;
        }

        /// <summary>
        /// Once an admin password is set, changing it or the reader's addresses needs a login.
        /// </summary>
        private bool Allowed(Connection connection)
        {
            return adminPassword == 0 || loggedIn.Contains(connection);
        }

        private short SetLinkProfile(Request request, Reply reply, Connection connection)
        {
            short value = request.Short(Avp.MODULATION);
            return Store(value, value >= 1 && value <= 27, ref linkProfile);
        }

        /// <summary>
        /// The air protocol: the tags in the field answer EPC C1G2 (3) and multiprotocol (4).
        /// </summary>
        private short SetProtocol(Request request, Reply reply, Connection connection)
        {
            int value = request.Int(Avp.PROTOCOL_NAME);
            return Store(value, value >= 0 && value <= 6, ref protocol);
        }

        private short GetRegulation(Request request, Reply reply, Connection connection)
        {
            reply.Short(Avp.RF_REGULATION, regulation);
            return Status.OK;
        }

        /// <summary>
        /// A new regulation starts again from its first channel.
        /// </summary>
        private short SetRegulation(Request request, Reply reply, Connection connection)
        {
            short value = request.Short(Avp.RF_REGULATION);
            short status = Store(value, value >= 0 && value <= 28, ref regulation);
            if (status == Status.OK)
                channel = 0;
            return status;
        }

        private short GetChannel(Request request, Reply reply, Connection connection)
        {
            reply.Short(Avp.RFCHANNEL, channel);
            return Status.OK;
        }

        private short SetChannel(Request request, Reply reply, Connection connection)
        {
            short value = request.Short(Avp.RFCHANNEL);
            return Store(value, value >= 0 && value < Plan[2], ref channel);
        }

        private short GetLbtMode(Request request, Reply reply, Connection connection)
        {
            reply.Short(Avp.BOOLEAN, lbtMode);
            return Status.OK;
        }

        private short SetLbtMode(Request request, Reply reply, Connection connection)
        {
            short value = request.Short(Avp.BOOLEAN);
            return Store(value, value >= 0 && value <= 3, ref lbtMode);
        }

        /// <summary>
        /// With the RF off no tag answers.
        /// </summary>
        private short RfOnOff(Request request, Reply reply, Connection connection)
        {
            short value = request.Short(Avp.RFONOFF);
            bool on = value == 1;
            return Store(on, value == 0 || value == 1, ref rfOn);
        }

        private short GetQ(Request request, Reply reply, Connection connection)
        {
            reply.Short(Avp.G2Q, readerQ);
            return Status.OK;
        }

        private short SetQ(Request request, Reply reply, Connection connection)
        {
            short value = request.Short(Avp.G2Q);
            return Store(value, value >= 0 && value <= 15, ref readerQ);
        }

        private short ReadPointStatus(Request request, Reply reply, Connection connection)
        {
            float value;
            if (!vswr.TryGetValue(request.String(Avp.READPOINT_NAME), out value))
                return Status.BadReadPoint;
            reply.Int(Avp.READPOINT_STATUS, value < 2 ? 0 : value < 3 ? 1 : 2);
            return Status.OK;
        }

        /// <summary>
        /// Matching with the RF matching algorithm parameter: the value 0 tunes the antenna
        /// automatically, which halves its mismatch unless it is unconnected; any other value sets
        /// the tuning step, which takes a tenth off the ratio per step up to its best of 1.1.
        /// The answer is the ratio after matching.
        /// </summary>
        private short MatchImpedance(Request request, Reply reply, Connection connection)
        {
            string readPoint = request.String(Avp.READPOINT_NAME);
            int parameter = request.Int(Avp.CONFIGPARAMETER);
            int value = request.Int(Avp.CONFIGVALUE);
            float ratio;
            if (!vswr.TryGetValue(readPoint, out ratio))
                return Status.BadReadPoint;
            if (parameter != 14 || value < 0)
                return Status.BadParameterValue;
            if (ratio < 10)
                ratio = value == 0 ? 1 + (ratio - 1) / 2 : Math.Max(1.1f, ratio - 0.1f * value);
            vswr[readPoint] = ratio;
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteSingleBigEndian(bytes, ratio);
            reply.Data(Avp.VSWR, bytes);
            return Status.OK;
        }

        private short SetNetwork(Request request, Reply reply, Connection connection)
        {
            string[] values = { request.String(Avp.IPADDRESS), request.String(Avp.IPNETMASK), request.String(Avp.IPGATEWAY) };
            IPAddress parsed;
            if (!Allowed(connection))
                return Status.InsufficientPrivileges;
            if (!Array.TrueForAll(values, v => v.Split('.').Length == 4 && IPAddress.TryParse(v, out parsed)))
                return Status.BadParameterValue;
            network = values;
            return Status.OK;
        }

        private short GetNetwork(Request request, Reply reply, Connection connection)
        {
            reply.String(Avp.IPADDRESS, network[0]).String(Avp.IPNETMASK, network[1]).String(Avp.IPGATEWAY, network[2]);
            return Status.OK;
        }

        private static readonly int[] BaudRates = { 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 };

        private short SetSerial(Request request, Reply reply, Connection connection)
        {
            int[] values = { request.Int(Avp.BAUDRATE), request.Int(Avp.DATABIT), request.Int(Avp.STOPBITS), request.Int(Avp.PARITY), request.Int(Avp.FLOWCONTROL) };
            bool persistent = request.Has(Avp.BOOLEAN) && request.Short(Avp.BOOLEAN) == 1;
            if (!Allowed(connection))
                return Status.InsufficientPrivileges;
            bool valid = Array.IndexOf(BaudRates, values[0]) >= 0 && (values[1] == 7 || values[1] == 8)
                && (values[2] == 1 || values[2] == 2) && values[3] >= 0 && values[3] <= 2 && values[4] >= 0 && values[4] <= 2;
            short status = Store(values, valid, ref serial);
            if (status == Status.OK)
                serialPersistent = persistent;
            return status;
        }

        private short GetIoDirection(Request request, Reply reply, Connection connection)
        {
            reply.Int(Avp.IOREGISTER, ioDirection);
            return Status.OK;
        }

        /// <summary>
        /// One bit per IO line; the reader has four.
        /// </summary>
        private short SetIoDirection(Request request, Reply reply, Connection connection)
        {
            int value = request.Int(Avp.IOREGISTER);
            return Store(value, value >= 0 && value <= 0xF, ref ioDirection);
        }

        /// <summary>
        /// The reader's clock takes a date and time as "yyyy-MM-dd HH:mm:ss"; tag reads carry its
        /// time.
        /// </summary>
        private short SetDateTime(Request request, Reply reply, Connection connection)
        {
            DateTime time;
            if (!DateTime.TryParseExact(request.String(Avp.DATETIME), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                return Status.InvalidTime;
            clockOffset = time - DateTime.Now;
            return Status.OK;
        }

        private short SetReaderOptions(Request request, Reply reply, Connection connection)
        {
            options = request.Short(Avp.OPTION);
            return Status.OK;
        }

        private short SetAdminPassword(Request request, Reply reply, Connection connection)
        {
            int value = request.Int(Avp.G2PWD);
            if (!Allowed(connection))
                return Status.InsufficientPrivileges;
            adminPassword = value;
            return Status.OK;
        }

        private short Login(Request request, Reply reply, Connection connection)
        {
            if (request.Int(Avp.G2PWD) != adminPassword)
                return Status.InsufficientPrivileges;
            loggedIn.Add(connection);
            return Status.OK;
        }

        private short Logout(Request request, Reply reply, Connection connection)
        {
            loggedIn.Remove(connection);
            return Status.OK;
        }

        /// <summary>
        /// Charging of the handheld reader or of the device it is attached to: on 1 or off 0,
        /// with one of the six charge types.
        /// </summary>
        private short ChargeDevice(Request request, Reply reply, Connection connection)
        {
            short on = request.Short(Avp.BOOLEAN);
            short type = request.Short(Avp.SELUNSEL_OP);
            if (on < 0 || on > 1 || type < 0 || type > 5)
                return Status.BadParameterValue;
            chargeOn = on;
            chargeType = type;
            return Status.OK;
        }
    }
}
