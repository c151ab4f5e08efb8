// Part of the reader stand-in (see ReaderStandIn.cs): inventories and the buffer of reads.

using System;
using System.Collections.Generic;
using System.Linq;

namespace ReaderStandIn
{
    public partial class StandInReader
    {
        // Inventory flag bits, as the library sends them in the flag words (AVP 103).
        private const ulong FlagRssi = 1, FlagFramed = 2, FlagContinuous = 4, FlagCompact = 8, FlagTid = 16,
            FlagXpc = 64, FlagPc = 256, FlagPhase = 8192, FlagFrequency = 16384, FlagSubCommand = 65536;

        private const byte SubCommandRead = 150, SubCommandWrite = 151;

        /// <summary>
        /// A read or write the reader runs on each tag an inventory finds.
        /// </summary>
        private class SubCommand
        {
            public byte Type;
            public short Bank, Address, Length;
            public byte[] Data;
            public int Password;
        }

        /// <summary>
        /// A tag read kept in the reader's buffer.
        /// </summary>
        private class BufferedRead
        {
            public string Source, ReadPoint;
            public byte[] Epc;
            public DateTime Time;
        }

        private readonly List<BufferedRead> buffer = new List<BufferedRead>();

        private short Inventory(Request request, Reply reply, Connection connection)
        {
            string sourceName = request.String(Avp.SOURCE_NAME);
            short bank = request.NextIs(Avp.MEMBANK) ? request.Short(Avp.MEMBANK) : (short)1;
            short maskLength = request.Short(Avp.LENGTH);
            byte[] mask = request.Data(Avp.TAGID);
            short position = request.Short(Avp.TAGADDRESS);
            ulong flags = 0;
            for (int word = 0; request.NextIs(Avp.BYTEMASK); word++)
                flags |= (ulong)(ushort)request.Short(Avp.BYTEMASK) << (16 * word);
            SubCommand subCommand = null;
            if ((flags & FlagSubCommand) != 0)
            {
                subCommand = new SubCommand();
                subCommand.Type = request.Data(Avp.SUBCMD)[0];
                subCommand.Bank = request.Short(Avp.MEMBANK);
                subCommand.Address = request.Short(Avp.TAGADDRESS);
                subCommand.Length = request.Short(Avp.LENGTH);
                if (subCommand.Type == SubCommandWrite)
                    subCommand.Data = request.Data(Avp.TAG_VALUE);
                subCommand.Password = request.Has(Avp.G2PWD) ? request.Int(Avp.G2PWD) : 0;
            }

            Source source;
            if (!sources.TryGetValue(sourceName, out source))
                return Status.InvalidSourceName;
            // One cycle: a record of chunks for each tag in range that matches the mask.
            Func<List<List<byte[]>>> cycle = () =>
            {
                lock (state)
                    return InRange(source).FindAll(tag => tag.Matches(bank, position, maskLength, mask))
                        .ConvertAll(tag => TagRecord(sourceName, source, tag, flags, subCommand));
            };
            // A framed inventory sends each AVP as a chunk of its own after the reply's header;
            // a continuous one goes on cycle after cycle until the abort code.
            if ((flags & (FlagFramed | FlagContinuous)) == (FlagFramed | FlagContinuous))
                reply.Cycle = () => cycle().ConvertAll(record => Concat(record));
            else if ((flags & FlagFramed) != 0)
                reply.Stream = cycle().SelectMany(record => record).ToList();
            else
                foreach (List<byte[]> record in cycle())
                    foreach (byte[] chunk in record)
                        reply.Add(chunk);
            return Status.OK;
        }

        private static byte[] Concat(List<byte[]> chunks)
        {
            return chunks.SelectMany(chunk => chunk).ToArray();
        }

        /// <summary>
        /// The AVPs that report one tag, in the order the library parses them: source, read
        /// point, time, protocol, id length and id (only the id when compact), then phase,
        /// frequency, RSSI, TID, XPC and PC as the flags ask, then the sub-command's result.
        /// The read also goes into the buffer.
        /// </summary>
        private List<byte[]> TagRecord(string sourceName, Source source, SimTag tag, ulong flags, SubCommand subCommand)
        {
            List<byte[]> chunks = new List<byte[]>();
            DateTime now = DateTime.Now + clockOffset;
            byte[] epc = brandIdentifier && tag.BrandId != null ? tag.Epc.Concat(tag.BrandId).ToArray() : tag.Epc;
            if ((flags & FlagCompact) != 0)
                chunks.Add(Reply.Chunk(Avp.TAGID, epc));
            else
                chunks.AddRange(ReadRecord(sourceName, tag.ReadPoint, epc, now));
            if ((flags & FlagPhase) != 0)
                chunks.Add(Reply.Chunk(Avp.PHASE, tag.Phase));
            if ((flags & FlagFrequency) != 0)
                chunks.Add(Reply.Chunk(Avp.FREQUENCY, Frequency));
            if ((flags & FlagRssi) != 0)
                chunks.Add(Reply.Chunk(Avp.RSSI, tag.Rssi));
            if ((flags & FlagTid) != 0)
            {
                short length = (short)Math.Min(source.Config[13], tag.Banks[2].Length);
                chunks.Add(Reply.Chunk(Avp.LENGTH, length));
                if (length > 0)
                    chunks.Add(Reply.Chunk(Avp.TAG_VALUE, tag.Banks[2].AsSpan(0, length).ToArray()));
            }
            if ((flags & FlagXpc) != 0)
                chunks.Add(Reply.Chunk(Avp.XPC, tag.Xpc));
            if ((flags & FlagPc) != 0)
                chunks.Add(Reply.Chunk(Avp.PC, tag.Pc));
            if (subCommand != null)
            {
                byte[] data = null;
                short result = subCommand.Type == SubCommandRead
                    ? tag.Read(subCommand.Bank, subCommand.Address, subCommand.Length, subCommand.Password, out data)
                    : tag.Write(subCommand.Bank, subCommand.Address, subCommand.Data, subCommand.Password);
                chunks.Add(Reply.Chunk(Avp.SUBCMD, new byte[] { subCommand.Type }));
                chunks.Add(Reply.Chunk(Avp.UINT16, result));
                if (subCommand.Type == SubCommandRead && result == Status.OK)
                {
                    chunks.Add(Reply.Chunk(Avp.LENGTH, (short)data.Length));
                    if (data.Length > 0)
                        chunks.Add(Reply.Chunk(Avp.TAG_VALUE, data));
                }
            }
            buffer.Add(new BufferedRead { Source = sourceName, ReadPoint = tag.ReadPoint, Epc = epc, Time = now });
            return chunks;
        }

        private static List<byte[]> ReadRecord(string sourceName, string readPoint, byte[] epc, DateTime time)
        {
            long micros = (time.Ticks - DateTime.UnixEpoch.Ticks) / 10;
            byte[] timestamp = new byte[8];
            Array.Copy(Reply.Bytes((int)(micros / 1000000)), 0, timestamp, 0, 4);
            Array.Copy(Reply.Bytes((int)(micros % 1000000)), 0, timestamp, 4, 4);
            return new List<byte[]>
            {
                Reply.Chunk(Avp.SOURCE_NAME, sourceName),
                Reply.Chunk(Avp.READPOINT_NAME, readPoint),
                Reply.Chunk(Avp.TIMESTAMP, timestamp),
                Reply.Chunk(Avp.TAGTYPE, (short)3),
                Reply.Chunk(Avp.TAGIDLENGTH, (short)epc.Length),
                Reply.Chunk(Avp.TAGID, epc)
            };
        }

        private short GetBufferSize(Request request, Reply reply, Connection connection)
        {
            reply.Int(Avp.LONG_LENGTH, buffer.Count);
            return Status.OK;
        }

        private short ClearBuffer(Request request, Reply reply, Connection connection)
        {
            buffer.Clear();
            return Status.OK;
        }

        /// <summary>
        /// Streams the buffered reads, or the slice from an address of a length when the request
        /// gives them.
        /// </summary>
        private short GetBufferedData(Request request, Reply reply, Connection connection)
        {
            int address = request.Has(Avp.LONG_ADDRESS) ? request.Int(Avp.LONG_ADDRESS) : 0;
            int length = request.Has(Avp.LONG_LENGTH) ? request.Int(Avp.LONG_LENGTH) : buffer.Count;
            reply.Stream = new List<byte[]>();
            if (address < 0 || length < 0 || address > buffer.Count)
                return Status.BadParameterValue;
            for (int i = address; i < Math.Min(buffer.Count, address + length); i++)
                reply.Stream.AddRange(ReadRecord(buffer[i].Source, buffer[i].ReadPoint, buffer[i].Epc, buffer[i].Time));
            return Status.OK;
        }
    }
}
