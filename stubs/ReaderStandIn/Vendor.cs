// Part of the reader stand-in (see ReaderStandIn.cs): Gen2 security (untraceable, authenticate)
// and the custom command that carries the vendor sub-commands (NXP, Hitachi, Fujitsu, EM4325,
// SL900A, Magnus, Oridao). Every answer comes from the addressed tag's state or from the
// request, in the length the library asks for.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace ReaderStandIn
{
    public partial class StandInReader
    {
        // Set by the NXP brand identifier sub-command: inventories then report the brand
        // identifier after the EPC of the tags that have one.
        private bool brandIdentifier;
        // The time reference of the last broadcast sync, in seconds, and when it came.
        private int syncTime;
        private DateTime syncedAt = DateTime.Now;

        /// <summary>
        /// Untraceable: needs the secured state; hiding the EPC makes the tag report only as many
        /// EPC words as given.
        /// </summary>
        private short Untraceable(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            short option = request.Short(Avp.OPTION);
            short words = request.Short(Avp.TAGIDLENGTH);
            int password = Password(request);
            if (status != Status.OK)
                return status;
            SimTag tag = tags[0];
            if (!tag.Secured(password))
                return Status.InsufficientPrivileges;
            tag.Vendor["untraceable"] = Reply.Bytes(option);
            if ((option & 0x20) != 0)
            {
                if (words > (tag.Banks[1][2] >> 3))
                    return Status.InvalidParameter;
                tag.Banks[1][2] = (byte)(words << 3 | tag.Banks[1][2] & 0x07);
                tag.UpdateCrc();
            }
            return Status.OK;
        }

        /// <summary>
        /// Authenticate: the tag answers the challenge with AES-128 under its key (its TID
        /// repeated), cut to the reply length asked for.
        /// </summary>
        private short Authenticate(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            request.Short(Avp.OPTION);
            request.Short(Avp.LENGTH);
            byte[] challenge = request.Data(Avp.TAG_VALUE);
            short replyLength = request.Short(Avp.LENGTH);
            int password = Password(request);
            if (status != Status.OK)
                return status;
            if (!tags[0].Admits(password))
                return Status.InsufficientPrivileges;
            using (Aes aes = Aes.Create())
            {
                aes.Key = Fit(tags[0].Banks[2].Concat(tags[0].Banks[2]).ToArray(), 16);
                byte[] block = aes.EncryptEcb(Fit(challenge, Math.Max(16, (challenge.Length + 15) / 16 * 16)), PaddingMode.None);
                reply.Data(Avp.TAG_VALUE, Fit(block, replyLength));
            }
            return Status.OK;
        }

        /// <summary>
        /// The custom command: an optional source, an optional tag, the sub-command byte, an
        /// optional payload (its length, then its bytes, of which the tag gets as many as the
        /// length says), the reply length and an optional password.
        /// </summary>
        private short Custom(Request request, Reply reply, Connection connection)
        {
            Source source = null;
            if (request.NextIs(Avp.SOURCE_NAME) && (source = FindSource(request)) == null)
                return Status.InvalidSourceName;
            short status = Status.OK;
            SimTag tag = null;
            if (request.NextIs(Avp.TAGIDLENGTH))
            {
                if (source == null)
                    return Status.InvalidParameter;
                List<SimTag> tags = Addressed(request, source, out status);
                tag = tags.FirstOrDefault();
            }
            byte code = request.Data(Avp.SUBCMD)[0];
            short length = request.Short(Avp.LENGTH);
            byte[] data = new byte[0];
            if (request.NextIs(Avp.TAG_VALUE))
            {
                data = request.Data(Avp.TAG_VALUE).Take(length).ToArray();
                length = request.Short(Avp.LENGTH);
            }
            int password = Password(request);

            byte[] answer;
            // The EAS alarm and the tag-less commands are answered by the field, not one tag.
            if (code == 16)
            {
                tag = source == null ? null : InRange(source).Find(t => t.Vendor.ContainsKey("eas") && t.Vendor["eas"][1] == 1);
                status = tag == null ? Status.TagNotPresent : Status.OK;
            }
            else if (tag == null && code != 23 && code != 42)
                status = status == Status.OK ? Status.InvalidParameter : status;
            if (status == Status.OK && tag != null && !tag.Admits(password))
                status = Status.InsufficientPrivileges;
            if (status != Status.OK)
                return status;
            status = VendorCommand(code, tag, data, password, out answer);
            if (status == Status.OK && answer != null && length > 0)
                reply.Data(Avp.TAG_VALUE, Fit(answer, length));
            return status;
        }

        /// <summary>
        /// Runs one vendor sub-command on a tag; the answer is cut or zero-filled to the length
        /// the library reads.
        /// </summary>
        private short VendorCommand(byte code, SimTag tag, byte[] data, int password, out byte[] answer)
        {
            answer = null;
            Dictionary<string, byte[]> vendor = tag == null ? null : tag.Vendor;
            switch (code)
            {
                case 0: // Hitachi read lock: lock option and configuration
                    vendor["readlock"] = data;
                    return Status.OK;
                case 1: // Hitachi write multiple words: bank, word address, byte count, data
                case 11: // Fujitsu burst write: the same frame; answers the count written
                    short written = tag.Write(data[0], Request.ReadShort(data, 1) * 2, data.Skip(4).Take(data[3]).ToArray(), password);
                    answer = new[] { data[3] };
                    return written;
                case 2: // Hitachi block lock and block read lock: block, user password, payload
                case 3:
                    if (Request.ReadInt(data, 1) != tag.AccessPassword)
                        return Status.InsufficientPrivileges;
                    vendor[(code == 2 ? "blocklock" : "blockreadlock") + data[0]] = new[] { data[5] };
                    return Status.OK;
                case 4: // Hitachi system information: the TID, then the user bank
                    answer = tag.Banks[2].Concat(tag.Banks[3]).ToArray();
                    return Status.OK;
                case 5: // Hitachi attenuate: level and whether it stays locked
                    if (vendor.ContainsKey("attenuate") && vendor["attenuate"][1] == 1)
                        return Status.TagLocked;
                    vendor["attenuate"] = data;
                    return Status.OK;
                case 6: // Fujitsu refresh
                    return Status.OK;
                case 7: // Fujitsu word lock: word pointer, payload, user password
                    if (Request.ReadInt(data, 4) != tag.AccessPassword)
                        return Status.InsufficientPrivileges;
                    vendor["wordlock" + Request.ReadShort(data, 0)] = new[] { data[3] };
                    return Status.OK;
                case 8: // Fujitsu block lock of a block group, under the group's password
                    if (Request.ReadInt(data, 6) != Stored(vendor, "grouppassword" + data[1], 4).Aggregate(0, (v, b) => v << 8 | b))
                        return Status.InsufficientPrivileges;
                    vendor["blocklock" + data[1]] = data.Skip(2).Take(4).ToArray();
                    return Status.OK;
                case 9: // Fujitsu read block lock: the low half of the group's lock word
                    answer = Stored(vendor, "blocklock" + data[1], 4).Skip(2).ToArray();
                    return Status.OK;
                case 10: // Fujitsu block group password: new password, current password
                    if (!Stored(vendor, "grouppassword" + data[1], 4).SequenceEqual(data.Skip(6).Take(4)))
                        return Status.InsufficientPrivileges;
                    vendor["grouppassword" + data[1]] = data.Skip(2).Take(4).ToArray();
                    return Status.OK;
                case 12: // Fujitsu burst erase: bank, word address, byte count
                    answer = new[] { data[3] };
                    return tag.Write(data[0], Request.ReadShort(data, 1) * 2, new byte[data[3]], password);
                case 13: // NXP read protect and its reset
                    vendor["readprotect"] = new byte[] { 1 };
                    return Status.OK;
                case 14:
                    if (!tag.Secured(password))
                        return Status.InsufficientPrivileges;
                    vendor.Remove("readprotect");
                    return Status.OK;
                case 15: // NXP EAS bit
                    vendor["eas"] = data;
                    return Status.OK;
                case 16: // NXP EAS alarm: the tag with EAS set answers with its EPC
                    answer = tag.Epc;
                    return Status.OK;
                case 17: // NXP calibrate: the tag's EPC bank and TID
                    answer = tag.Banks[1].Concat(tag.Banks[2]).ToArray();
                    return Status.OK;
                case 18: // NXP change config: the bits given toggle the configuration word
                    byte[] config = Stored(vendor, "config", 2);
                    vendor["config"] = new[] { (byte)(config[0] ^ data[0]), (byte)(config[1] ^ data[1]) };
                    return Status.OK;
                case 19: // EM4325 UID: its length, then the TID
                    answer = new[] { (byte)Math.Min(12, tag.Banks[2].Length) }.Concat(tag.Banks[2]).ToArray();
                    return Status.OK;
                case 20: // EM4325 sensor data: temperature, the time kept from the last sync, [UID]
                    int now = syncTime + (int)(DateTime.Now - syncedAt).TotalSeconds;
                    byte[] sensor = Reply.Bytes((int)TemperatureCode(tag)).Concat(Reply.Bytes(now)).ToArray();
                    byte[] uid;
                    VendorCommand(19, tag, data, password, out uid);
                    answer = (data[0] & 1) != 0 ? sensor.Concat(uid).ToArray() : sensor;
                    return Status.OK;
                case 21: // EM4325 SPI: the slave device loops the command bytes back
                    answer = data.Skip(2).Take(data[0]).ToArray();
                    return Status.OK;
                case 22: // EM4325 reset alarms
                    vendor.Remove("alarms");
                    return Status.OK;
                case 23: // broadcast sync: the time reference for the sensor tags
                    syncTime = Request.ReadInt(data, 0);
                    syncedAt = DateTime.Now;
                    return Status.OK;
                case 24: // SL900A initialize: delay time and application data
                case 25: // SL900A log mode
                case 33: // SL900A log limits
                    vendor["sl900a" + code] = data;
                    return Status.OK;
                case 26: // SL900A start log: start time
                    vendor["sl900a26"] = data;
                    vendor["logging"] = new byte[] { 1 };
                    return Status.OK;
                case 27: // SL900A end log
                    vendor.Remove("logging");
                    return Status.OK;
                case 28: // SL900A sensor value: temperature (0) or battery (1), ten bits
                    answer = Reply.Bytes((short)(data[1] == 0 ? TemperatureCode(tag) : tag.BatteryMillivolts / 4 & 0x3FF));
                    return Status.OK;
                case 29: // SL900A log state: limits, logging flag, start time
                    answer = Stored(vendor, "sl900a33", 5).Concat(new[] { (byte)(vendor.ContainsKey("logging") ? 0x80 : 0) })
                        .Concat(Stored(vendor, "sl900a26", 4).Skip(1)).ToArray();
                    return Status.OK;
                case 34: // SL900A measurement setup: start time, limits, log mode, delay and data
                    answer = Stored(vendor, "sl900a26", 4).Concat(Stored(vendor, "sl900a33", 5))
                        .Concat(Stored(vendor, "sl900a25", 4).Skip(1)).Concat(Stored(vendor, "sl900a24", 4)).ToArray();
                    return Status.OK;
                case 35: // SL900A calibration data, set at the factory in the TID
                    answer = tag.Banks[2];
                    return Status.OK;
                case 36: // SL900A open area: level, password
                    if (!Stored(vendor, "area" + data[1], 4).SequenceEqual(data.Skip(2)))
                        return Status.InsufficientPrivileges;
                    vendor["open"] = new[] { data[1] };
                    return Status.OK;
                case 37: // SL900A set password of an area that is open
                    if (!vendor.ContainsKey("open") || vendor["open"][0] != data[1])
                        return Status.InsufficientPrivileges;
                    vendor["area" + data[1]] = data.Skip(2).ToArray();
                    return Status.OK;
                case 38: // SL900A battery level, ten bits of millivolts / 4
                    answer = Reply.Bytes((short)(tag.BatteryMillivolts / 4 & 0x3FF));
                    return Status.OK;
                case 39: // Magnus S3 temperature: the code, then the calibration in the user bank
                    answer = Reply.Bytes(TemperatureCode(tag)).Concat(tag.Banks[3]).ToArray();
                    return Status.OK;
                case 40: // Magnus S3 and S2 sensor: the sensor code and the on-chip RSSI
                case 41:
                    answer = Reply.Bytes(tag.SensorCode).Concat(Reply.Bytes((short)(tag.Rssi / -10))).ToArray();
                    return Status.OK;
                case 30: // Oridao begin: a new session handle
                    short handle = (short)(Request.ReadShort(tag.Banks[2], tag.Banks[2].Length - 2) + Stored(vendor, "sessions", 1)[0] + 1);
                    vendor["sessions"] = new[] { (byte)(Stored(vendor, "sessions", 1)[0] + 1) };
                    vendor["oridao"] = Reply.Bytes(handle);
                    answer = vendor["oridao"];
                    return Status.OK;
                case 31: // Oridao command: write bits, reply bits, handle, data; the applet echoes
                    if (!vendor.ContainsKey("oridao") || !vendor["oridao"].SequenceEqual(data.Skip(4).Take(2)))
                        return Status.InvalidParameter;
                    answer = data.Skip(6).ToArray();
                    return Status.OK;
                case 32: // Oridao end
                    return vendor.Remove("oridao") ? Status.OK : Status.InvalidParameter;
                case 42: // NXP brand identifier on or off
                    brandIdentifier = data[0] == 1;
                    return Status.OK;
                default:
                    return Status.Unsupported;
            }
        }

        /// <summary>
        /// The temperature as the sensor tags code it: quarter degrees from -40 °C, ten bits.
        /// </summary>
        private static short TemperatureCode(SimTag tag)
        {
            return (short)((int)Math.Round((tag.Temperature + 40) * 4) & 0x3FF);
        }

        private static byte[] Stored(Dictionary<string, byte[]> vendor, string key, int length)
        {
            return vendor.ContainsKey(key) ? Fit(vendor[key], length) : new byte[length];
        }

        /// <summary>
        /// The bytes cut or zero-filled to a length.
        /// </summary>
        private static byte[] Fit(byte[] data, int length)
        {
            byte[] fitted = new byte[Math.Max(0, length)];
            Array.Copy(data, fitted, Math.Min(data.Length, fitted.Length));
            return fitted;
        }
    }
}
