using System;
using System.IO;
using Xunit;
using static DocTransportNET.Tests.Heap;

namespace DocTransportNET.Tests
{
    public unsafe class QueueTests
    {
        public QueueTests()
        {
            Module1.InitService();
        }

        // A document for the channels first..last, queued for sending; its id.
        static int Queue(string guid, ushort first, ushort last)
        {
            int doc = (int)Module1.@new(1748U);
            Kernel32.lstrcpynA((sbyte*)(doc + 1682), A(guid), 65);
            *(ushort*)(doc + 278) = first;
            *(ushort*)(doc + 280) = last;
            int* id = (int*)Module1.@new(4U);
            Assert.Equal(0, Module1.listWriteQueue(Module1.g_pSendQueue, (void*)doc, id));
            return *id;
        }

        [Fact]
        public void DocumentIsFoundTakenForAChannelAndDeleted()
        {
            Queue("{G1}", 3, 6);
            int second = Queue("{G2}", 0, 0);
            int third = Queue("{G3}", 1, 1);
            Queue("{G4}", 1, 1);
            int cmd = (int)Module1.@new(1752U);
            Assert.Equal(0U, Module1.RemoteBoardChkXmitByGuid(null, (byte*)A("{g1}"), 0, (cmddata*)cmd));
            Assert.Equal("{G1}", S((void*)(cmd + 4 + 1682)));
            Assert.Equal(2U, Module1.RemoteBoardChkXmitByGuid(null, (byte*)A("{G9}"), 0, (cmddata*)cmd));
            Assert.Equal(0U, Module1.remoteBoardChkXmit(null, second, null, 0, (cmddata*)cmd));
            Assert.Equal("{G2}", S((void*)(cmd + 4 + 1682)));

            // Channel 7 lies outside 3..6, so the document for any channel is taken; channel 2 finds none.
            int* release = (int*)Module1.@new(4U);
            *release = 1;
            Assert.Equal("{G2}", S((void*)((int)Module1.GetSendItemForChannel(Module1.g_pSendQueue, 7, release) + 1682)));
            Assert.True(Module1.GetSendItemForChannel(Module1.g_pSendQueue, 2, release) == null);
            *release = 0;
            Assert.Equal("{G1}", S((void*)((int)Module1.GetSendItemForChannel(Module1.g_pSendQueue, 5, release) + 1682)));
            Assert.Equal(1, *release);
            Kernel32.ReleaseMutex((void*)*(int*)((int)Module1.g_pSendQueue + 20));

            Assert.Equal(0U, Module1.remoteBoardQueueDelete(null, third, null));
            Assert.Equal(0U, Module1.RemoteBoardQueueDeleteByGuid(null, (byte*)A("{G4}")));
            Assert.Equal(2, Module1.TransportsCheckStatusByGuid(A("{G4}"), null, (pipe_resultdata*)cmd));
            Assert.Equal(0L, *(long*)((int)Module1.g_pSendQueue + 4));
        }

        [Fact]
        public void NotificationIsQueuedWithItsFieldsCut()
        {
            Assert.Equal(0, Module1.ScheduleVMNotify(A(new string('n', 200)), A("a user name longer than 21"), A("{guid}")));
            int item = (int)*(void**)(*(int*)((int)Module1.g_pVMNotifyQueue + 4) + 16);
            Assert.Equal(119, S((void*)item).Length);
            Assert.Equal("a user name longer th", S((void*)(item + 256)));
            Assert.Equal("{guid}", S((void*)(item + 1682)));
            Assert.InRange(*(int*)(item + 982), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        [Fact]
        public void SendingIsSuspendedAndResumed()
        {
            Assert.False(Module1.IsSendingSuspended());
            Assert.True(Module1.SuspendSending());
            Assert.False(Module1.SuspendSending());
            Assert.True(Module1.IsSendingSuspended());
            Assert.True(Module1.ResumeSending());
            Assert.False(Module1.ResumeSending());
        }

        [Fact]
        public void LoadIsCountedFromTheSendQueue()
        {
            Queue("{A}", 0, 0);
            Queue("{B}", 0, 0);
            Module1.IncrementSendQueueCount(Module1.g_qSend, 2, false);
            Module1.RecalcCurrentLoad();
            Assert.Equal(2U, Module1.GetSendQueueCount(Module1.g_qSend, 3));
            SendQueue* copy = Module1.AssignSendQueue((SendQueue*)Module1.@new(52U), Module1.g_qSend);
            Module1.IncrementSendQueueCount(copy, 3, true);
            Assert.Equal(4U, Module1.GetSendQueueCount(copy, 3));
            Assert.Equal(1, *(int*)((int)copy + 20));
            Module1.DecrementSendQueueCount(copy, 1, true);
            Assert.Equal(3U, Module1.GetSendQueueCount(copy, 3));
            Assert.Equal(0, *(int*)((int)copy + 20));
        }

        [Fact]
        public void ModemSpeedsMapToCodes()
        {
            Assert.Equal(14, Module1.GetModemSpeedCode(9600U));
            Assert.Equal(24, Module1.GetModemSpeedCode(33600U));
            Assert.Equal(0, Module1.GetModemSpeedCode(9601U));
        }

        [Fact]
        public void FileIsWrittenReadCopiedAndFound()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            void** context = (void**)Module1.@new(8U);
            Assert.Equal(0U, Module1.RemoteBoardOpen(null, (byte*)A(dir + "/a.tif"), (byte*)A("wb"), context));
            Assert.Equal(8U, Module1.RemoteBoardWrite(null, (void*)*(int*)context, 8U, (byte*)A("fax data")));
            Assert.Equal(1U, Module1.RemoteBoardClose(null, context));
            Assert.Equal(0, *(int*)context);

            Assert.Equal(0U, Module1.RemoteBoardCopy(null, (byte*)A(dir + "/a.tif"), (byte*)A(dir + "/b.tif")));
            Assert.Equal(2U, Module1.RemoteBoardCopy(null, (byte*)A(dir + "/none.tif"), (byte*)A(dir + "/c.tif")));
            Assert.Equal(2U, Module1.RemoteBoardOpen(null, (byte*)A(dir + "/none.tif"), (byte*)A("rb"), context));
            Assert.Equal(0U, Module1.RemoteBoardOpen(null, (byte*)A(dir + "/b.tif"), (byte*)A("rb"), context));
            byte* data = (byte*)Module1.@new(16U);
            Assert.Equal(8U, Module1.RemoteBoardRead(null, (void*)*(int*)context, 16U, data));
            Assert.Equal("fax data", S(data));
            Module1.RemoteBoardClose(null, context);

            byte* found = (byte*)Module1.@new(320U);
            Assert.Equal(0U, Module1.RemoteBoardFindFirst(null, (byte*)A(dir + "/b*"), found, context));
            Assert.Equal("b.tif", S(found + 44));
            Assert.Equal(0U, Module1.RemoteBoardFindClose(null, context));
            Assert.Equal(0, *(int*)context);
            Assert.Equal(2U, Module1.RemoteBoardFindFirst(null, (byte*)A(dir + "/x*"), found, context));
        }
    }
}
