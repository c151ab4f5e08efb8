using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;
using Flag = com.renvolor.RFIDLibrary.CAENRFIDLogicalSource.InventoryFlag;

namespace RFIDLibrary.Tests
{
    /// <summary>
    /// The library's receive path: replies, stream chunks and event records that the reader's
    /// bytes bring in pieces, as a TCP read may cut them. A scripted peer takes the reader's
    /// place, so that each test sets where the pieces end.
    /// </summary>
    public class ReceiveTests : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly CAENRFIDReader Reader = new CAENRFIDReader();
        private readonly CAENRFIDLogicalSource Source;
        private readonly TcpClient peer;
        private readonly BlockingCollection<CAENRFIDReaderEventType> events = new BlockingCollection<CAENRFIDReaderEventType>();
        private static readonly byte[] Epc = StandInReader.Hex("300833B2DDD9014000000001");

        public ReceiveTests()
        {
            listener.Start();
            Reader.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            peer = listener.AcceptTcpClient();
            peer.NoDelay = true;
            Source = Reader.GetSource("Source_0");
            Reader.CAENRFIDEventModeNotification += (sender, e) => events.Add(e.GetEventValue());
        }

        public void Dispose()
        {
            peer.Close();
            Reader.Dispose();
            listener.Stop();
        }

        /// <summary>
        /// The next request the library sends.
        /// </summary>
        private Request Next()
        {
            byte[] header = new byte[10];
            peer.GetStream().ReadExactly(header, 0, 10);
            byte[] packet = new byte[Request.ReadShort(header, 8)];
            Array.Copy(header, packet, 10);
            peer.GetStream().ReadExactly(packet, 10, packet.Length - 10);
            return Request.Parse(packet);
        }

        /// <summary>
        /// Writes each piece on its own, a pause apart, so that each is a read of its own.
        /// </summary>
        private void Send(params IEnumerable<byte>[] pieces)
        {
            foreach (IEnumerable<byte> piece in pieces)
            {
                peer.GetStream().Write(piece.ToArray());
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Starts a read of the source's read cycle and returns it with the reply the reader
        /// gives to it.
        /// </summary>
        private Task<int> ReadCycle(out byte[] reply)
        {
            Task<int> call = Task.Run(() => Source.GetReadCycle());
            Request request = Next();
            reply = new Reply().Int(Avp.CONFIGVALUE, 3).Packet(request.Pid, request.Command, Status.OK);
            return call;
        }

        private void EventModeOn()
        {
            Task call = Task.Run(() => Reader.SetEventMode(new HashSet<CAENRFIDReaderEventMode> { CAENRFIDReaderEventMode.EVTMODE_TRIGGER_EVENT }));
            Request request = Next();
            Send(new Reply().Packet(request.Pid, request.Command, Status.OK));
            Assert.True(call.Wait(5000));
        }

        [Fact]
        public void EventRecordsCutAtTheEndOfAReadArriveWhole()
        {
            EventModeOn();
            byte[] record = Reply.Chunk(Avp.EVENTTYPE, 8);
            record[0] = 0x01;
            // The record's first byte, then its first half, come in the same read as a reply.
            foreach (int cut in new[] { 1, 5 })
            {
                byte[] reply;
                Task<int> call = ReadCycle(out reply);
                Send(reply.Concat(record.Take(cut)));
                Assert.True(call.Wait(5000), "the reply before a cut record was lost");
                Assert.Equal(3, call.Result);
                Send(record.Skip(cut));
                CAENRFIDReaderEventType received;
                Assert.True(events.TryTake(out received, 5000), "the cut record was lost");
                Assert.Equal(CAENRFIDReaderEventType.EVT_TYPE_TRIGGER_BUTTON_PRESSED, received);
            }
            byte[] last;
            Task<int> after = ReadCycle(out last);
            Send(last);
            Assert.True(after.Wait(5000));
        }

        [Fact]
        public void TwoRepliesUnderOnePidAreBothKept()
        {
            byte[] reply;
            Task<int> call = ReadCycle(out reply);
            Send(reply.Concat(reply));
            Assert.True(call.Wait(5000));
            Task<int> next = ReadCycle(out reply);
            Send(reply);
            Assert.True(next.Wait(5000), "the receive path stopped after a repeated pid");
        }

        /// <summary>
        /// Starts a compact event inventory; the tags it reports go into tags.
        /// </summary>
        private BlockingCollection<CAENRFIDTag> StartEventInventory()
        {
            BlockingCollection<CAENRFIDTag> tags = new BlockingCollection<CAENRFIDTag>();
            Reader.CAENRFIDEvent += (sender, e) =>
            {
                if (e != null)
                    foreach (CAENRFIDTag found in e.TagsData)
                        tags.Add(found);
            };
            ulong flags = (ulong)(Flag.FRAMED | Flag.CONTINUOUS | Flag.COMPACT);
            Task<bool> call = Task.Run(() => Source.EventInventoryTag(new byte[0], 0, 0, flags));
            Request request = Next();
            Send(new Reply { Cycle = () => new List<byte[]>() }.Packet(request.Pid, request.Command, Status.OK));
            Assert.True(call.Wait(5000) && call.Result);
            return tags;
        }

        [Fact]
        public void AStreamChunkCutInEventModeStillReportsTheTag()
        {
            EventModeOn();
            BlockingCollection<CAENRFIDTag> tags = StartEventInventory();
            byte[] chunk = Reply.Chunk(Avp.TAGID, Epc);
            Send(chunk.Take(12), chunk.Skip(12), Reply.Result(Status.OK));
            CAENRFIDTag tag;
            Assert.True(tags.TryTake(out tag, 5000), "the cut chunk stopped the receive path");
            Assert.Equal(Epc, tag.GetId());
        }

        [Fact]
        public void AForcedAbortFindsTheAbortReplyBehindZeros()
        {
            StartEventInventory();
            Task<bool> abort = Task.Run(() => Reader.ForceAbort(2000));
            Thread.Sleep(100);
            // A tag read lets the listener see that it is cancelled; then the abort code goes out.
            Send(Reply.Chunk(Avp.TAGID, Epc));
            Assert.Equal(0xAB, peer.GetStream().ReadByte());
            // The stream's last bytes are zeros, so the zeros that open the abort reply come
            // inside a match that breaks.
            Send(Reply.Chunk(Avp.TAGID, StandInReader.Hex("300833B2DDD9014000000100")).Concat(Reply.Result(Status.OK)));
            Assert.True(abort.Wait(5000) && abort.Result);
        }

        [Fact]
        public void AReaderThatClosesTheConnectionLeavesNoReadLoopRunning()
        {
            peer.Client.Shutdown(SocketShutdown.Send);
            Thread.Sleep(200);
            // A read loop that goes on after the end of the stream allocates at every turn.
            long allocated = GC.GetTotalAllocatedBytes(true);
            Thread.Sleep(1000);
            allocated = GC.GetTotalAllocatedBytes(true) - allocated;
            Assert.True(allocated < 8 << 20, "the read loop went on: " + allocated + " bytes allocated in a second");
        }
    }
}
