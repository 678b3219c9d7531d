/*
 * Exercises Module1's destination table calls against the in-memory Database and a registry value.
 * Native buffers come from Module1.@new. Name lists come back packed as terminated strings
 * followed by one closing terminator. On entry, length gives the buffer's capacity; on return, it
 * holds the bytes written or needed. The constructor gives each test fresh buffers and an empty
 * table list.
 */
using Xunit;
using static DocTransportNET.Tests.Heap;

namespace DocTransportNET.Tests
{
    public unsafe class TableTests
    {
        readonly int* length = (int*)Module1.@new(4U);
        readonly int* count = (int*)Module1.@new(4U);
        readonly byte* buffer = (byte*)Module1.@new(64U);

        public TableTests()
        {
            // Database is shared, so clearing it keeps tables saved by other tests out of the
            // lists.
            Database.DestinationTables.Clear();
            *length = 64;
        }

        // A table's info record, with its name at +4 and one more field in its last 4 bytes.
        static tagRPCDestinationTableInfo* Info(string name, int field)
        {
            // The name goes at offset 8 and the field at 1396, the last 4 bytes of the 1400-byte
            // block.
            int info = (int)Module1.@new(1400U);
            Kernel32.lstrcpynA((sbyte*)(info + 8), A(name), 64);
            *(int*)(info + 1396) = field;
            return (tagRPCDestinationTableInfo*)info;
        }

        [Fact]
        public void TableIsSavedListedFilledReadInPartsAndDeleted()
        {
            Assert.Equal(0U, Module1.SaveDestinationTableInfo(null, Info("Local", 7)));
            Assert.Equal(0U, Module1.LoadPrefixTableNames(null, length, buffer));
            // The 7 bytes are "Local", its terminator and the list's closing terminator.
            Assert.Equal((7, "Local"), (*length, S(buffer)));
            // Looking up "LOCAL" still finds "Local", so name matching ignores case, and the call
            // fills in the saved field 7.
            tagRPCDestinationTableInfo* loaded = Info("LOCAL", 0);
            Assert.Equal(0U, Module1.LoadDestinationTableInfo(null, loaded));
            Assert.Equal(7, *(int*)((int)loaded + 1396));

            // Size 10 covers the three entries (2 + 3 + 4 = 9 bytes) plus one closing terminator.
            Assert.Equal(0U, Module1.InsertDestinationTableEntries(null, (byte*)A("Local"), 10, (byte*)A("1\0" + "22\0" + "333\0")));
            *count = 1;
            // Starting at index 1 with count 1 yields only the second entry, "22", in 4 bytes.
            Assert.Equal(0U, Module1.LoadDestinationTableEntries(null, (byte*)A("Local"), 1, count, length, buffer));
            Assert.Equal((1, 4, "22"), (*count, *length, S(buffer)));
            Assert.Equal(0U, Module1.DeleteDestinationTableEntries(null, (byte*)A("Local"), 4, (byte*)A("22\0")));
            *length = 64;
            // length was reset to 64 after the previous call set it to 4. With "22" gone, "1"
            // takes 2 bytes and "333" starts at offset 2, giving 7 bytes in all.
            Assert.Equal(0U, Module1.LoadPrefixTable(null, (byte*)A("Local"), length, buffer));
            Assert.Equal((7, "333"), (*length, S(buffer + 2)));

            Assert.Equal(0U, Module1.DeleteDestinationTable(null, Info("Local", 0)));
            // After deletion the lookup returns 2, the same code as for a table never saved.
            Assert.Equal(2U, Module1.LoadDestinationTableInfo(null, loaded));
        }

        [Fact]
        public void SmallBufferAndMissingTableAreErrors()
        {
            Module1.SaveDestinationTableInfo(null, Info("Long distance", 0));
            *length = 4;
            // A 4-byte capacity cannot hold the 15 bytes "Long distance" needs (13 characters plus
            // 2 terminators), so the call fails and writes 15 into length.
            Assert.Equal(234U, Module1.LoadPrefixTableNames(null, length, buffer));
            Assert.Equal(15, *length);
            Assert.Equal(2U, Module1.LoadPrefixTable(null, (byte*)A("None"), length, buffer));
            Assert.Equal(2U, Module1.InsertDestinationTableEntries(null, (byte*)A("None"), 3, (byte*)A("1\0")));
            Assert.Equal(2U, Module1.DeleteDestinationTable(null, Info("None", 0)));
        }

        [Fact]
        public void QueueNamesComeFromTheRegistry()
        {
            // The queue list is 8 bytes: "Fax" and "IP", each terminated, plus a closing
            // terminator. LoadEFSPNames returns those bytes, with "IP" at offset 4.
            SetValue("Software\\DocTransportNET", "Queues", 7U, A("Fax\0IP\0"), 8U);
            Assert.Equal(0U, Module1.LoadEFSPNames(null, length, buffer));
            Assert.Equal((8, "Fax", "IP"), (*length, S(buffer), S(buffer + 4)));
        }

        [Fact]
        public void StatisticsCountTheActivities()
        {
            // Clears the shared log so these three rows alone decide the seven results.
            Database.Activities.Clear();
            Database.Activities.Add((2000U, false, 3U, false));
            Database.Activities.Add((1000U, true, 2U, true));
            Database.Activities.Add((3000U, false, 1U, true));
            // The 28 bytes hold the seven uint outputs, s[0] through s[6].
            uint* s = (uint*)Module1.@new(28U);
            Assert.Equal(0U, Module1.GetActLogStats2(null, s, s + 1, s + 2, s + 3, s + 4, s + 5, s + 6));
            Assert.Equal(new uint[] { 1000, 4, 2, 2, 1, 1, 1 }, new[] { s[0], s[1], s[2], s[3], s[4], s[5], s[6] });
        }
    }
}
