// Part of the reader stand-in (see ReaderStandIn.cs): tag memory reads and writes, locks,
// kills, ID programming and queries.

using System;
using System.Collections.Generic;

namespace ReaderStandIn
{
    public partial class StandInReader
    {
        /// <summary>
        /// The password AVP that closes many requests; zero when it is left out.
        /// </summary>
        private static int Password(Request request)
        {
            return request.Has(Avp.G2PWD) ? request.Int(Avp.G2PWD) : 0;
        }

        /// <summary>
        /// Reads from the first tag addressed.
        /// </summary>
        private short ReadTag(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            short bank = request.Short(Avp.MEMBANK);
            short address = request.Short(Avp.TAGADDRESS);
            short length = request.Short(Avp.LENGTH);
            int password = Password(request);
            if (status != Status.OK)
                return status;
            byte[] data;
            status = tags[0].Read(bank, address, length, password, out data);
            if (status == Status.OK)
                reply.Data(Avp.TAG_VALUE, data);
            return status;
        }

        /// <summary>
        /// Writes to every tag addressed; the first refusal is the answer.
        /// </summary>
        private short WriteTag(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            short bank = request.Short(Avp.MEMBANK);
            short address = request.Short(Avp.TAGADDRESS);
            short length = request.Short(Avp.LENGTH);
            byte[] data = request.Data(Avp.TAG_VALUE);
            int password = Password(request);
            byte[] written = data.AsSpan(0, Math.Min(length, data.Length)).ToArray();
            foreach (SimTag tag in tags)
                if (status == Status.OK)
                    status = tag.Write(bank, address, written, password);
            return status;
        }

        /// <summary>
        /// Writes a block: the data, then zeros up to the block length.
        /// </summary>
        private short BlockWriteTag(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            short bank = request.Short(Avp.MEMBANK);
            short address = request.Short(Avp.TAGADDRESS);
            short blockLength = request.Short(Avp.LENGTH);
            short length = request.Short(Avp.LENGTH);
            byte[] data = request.Data(Avp.TAG_VALUE);
            int password = Password(request);
            byte[] block = new byte[Math.Max(blockLength, length)];
            Array.Copy(data, block, Math.Min(length, data.Length));
            if (status == Status.OK)
                status = tags[0].Write(bank, address, block, password);
            return status;
        }

        /// <summary>
        /// Permalocks user bank blocks (one word each): bit n of the mask, from the most
        /// significant bit of its first byte, stands for block 16 * pointer + n.
        /// </summary>
        private short LockBlockPermalock(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            short bank = request.Short(Avp.MEMBANK);
            short pointer = request.Short(Avp.TAGADDRESS);
            short range = request.Short(Avp.LENGTH);
            byte[] mask = request.Data(Avp.TAG_VALUE);
            int password = Password(request);
            if (status != Status.OK)
                return status;
            SimTag tag = tags[0];
            if (!tag.Secured(password))
                return Status.InsufficientPrivileges;
            if (bank != 3 || range < 0 || mask.Length < 2 * range)
                return Status.BadTagAddress;
            List<int> blocks = new List<int>();
            for (int bit = 0; bit < 16 * range; bit++)
                if ((mask[bit / 8] >> (7 - bit % 8) & 1) != 0)
                    blocks.Add(16 * pointer + bit);
            if (blocks.Exists(block => block >= tag.Banks[3].Length / 2))
                return Status.BadTagAddress;
            tag.PermalockedBlocks.UnionWith(blocks);
            return Status.OK;
        }

        private short ReadBlockPermalock(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            short bank = request.Short(Avp.MEMBANK);
            short pointer = request.Short(Avp.TAGADDRESS);
            short range = request.Short(Avp.LENGTH);
            int password = Password(request);
            if (status != Status.OK)
                return status;
            if (!tags[0].Admits(password))
                return Status.InsufficientPrivileges;
            if (bank != 3 || range < 0)
                return Status.BadTagAddress;
            byte[] bits = new byte[2 * range];
            for (int bit = 0; bit < 16 * range; bit++)
                if (tags[0].PermalockedBlocks.Contains(16 * pointer + bit))
                    bits[bit / 8] |= (byte)(0x80 >> bit % 8);
            reply.Data(Avp.TAG_VALUE, bits);
            return Status.OK;
        }

        private short LockTag(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            int payload = request.Int(Avp.PAYLOAD);
            int password = Password(request);
            foreach (SimTag tag in tags)
                if (status == Status.OK)
                    status = tag.Lock(payload, password);
            return status;
        }

        /// <summary>
        /// A tag dies only with its own kill password, and a zero kill password cannot kill.
        /// </summary>
        private short KillTag(Request request, Reply reply, Connection connection)
        {
            short status;
            List<SimTag> tags = Target(request, out status);
            int password = Password(request);
            foreach (SimTag tag in tags)
            {
                if (status != Status.OK)
                    break;
                if (tag.KillPassword == 0 || password != tag.KillPassword)
                    status = Status.KillTagError;
                else
                    tag.Killed = true;
            }
            return status;
        }

        /// <summary>
        /// Programs the id of the request, with the numbering system identifier, into the tag that
        /// already carries it, or else into the first tag in range.
        /// </summary>
        private short ProgramId(Request request, Reply reply, Connection connection)
        {
            Source source = FindSource(request);
            if (source == null)
                return Status.InvalidSourceName;
            request.Short(Avp.TAGIDLENGTH);
            byte[] id = request.Data(Avp.TAGID);
            short nsi = request.Short(Avp.G2NSI);
            if (request.NextIs(Avp.LENGTH))
                request.Short(Avp.LENGTH);
            int password = Password(request);
            List<SimTag> tags = InRange(source);
            if (tags.Count == 0)
                return Status.TagNotPresent;
            SimTag tag = tags.Find(t => t.Epc.AsSpan().SequenceEqual(id)) ?? tags[0];
            if (!tag.Admits(password))
                return Status.InsufficientPrivileges;
            if (!tag.Writable(SimTag.EpcField, password) || id.Length > tag.Banks[1].Length - 4)
                return Status.TagLocked;
            tag.Program(id, nsi);
            return Status.OK;
        }

        private short Query(Request request, Reply reply, Connection connection)
        {
            Source source = FindSource(request);
            if (source == null)
                return Status.InvalidSourceName;
            return InRange(source).Count == 0 ? Status.TagNotPresent : Status.OK;
        }

        /// <summary>
        /// The first tag in range answers the acknowledgement with its PC, EPC and CRC.
        /// </summary>
        private short QueryAck(Request request, Reply reply, Connection connection)
        {
            Source source = FindSource(request);
            if (source == null)
                return Status.InvalidSourceName;
            List<SimTag> tags = InRange(source);
            if (tags.Count == 0)
                return Status.TagNotPresent;
            byte[] bank = tags[0].Banks[1];
            int length = 2 + tags[0].Epc.Length;
            byte[] answer = new byte[length + 2];
            Array.Copy(bank, 2, answer, 0, length);
            Array.Copy(bank, 0, answer, length, 2);
            reply.Data(Avp.TAGID, answer);
            return Status.OK;
        }
    }
}
