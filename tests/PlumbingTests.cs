using DocTransportNET.std;
using Xunit;
using static DocTransportNET.Tests.Heap;

namespace DocTransportNET.Tests
{
    public unsafe class PlumbingTests
    {
        [Fact]
        public void StringsHoldTheirTextAndLength()
        {
            AnsiString* c = Module1.ConstructString((AnsiString*)Module1.@new(20U), "Hello");
            Assert.Equal("Hello", S((void*)*(int*)c));
            Assert.Equal(5, *(int*)((int)c + 4));
            Assert.True(Module1.StringStartsWith(c, A("HEL"), false));
            Assert.False(Module1.StringStartsWith(c, A("HEL"), true));

            AnsiString* d = Module1.ConstructString((AnsiString*)Module1.@new(20U));
            Module1.CopyString(d, c);
            Module1.AssignString(c, new string('x', 40));
            Assert.Equal(40, *(int*)((int)c + 4));
            Assert.Equal(64, *(int*)((int)c + 8));
            Assert.Equal("Hello", S((void*)*(int*)d));

            // Text written into the buffer, then its length taken anew.
            int* writeTo = (int*)Module1.@new(4U);
            *writeTo = (int)d;
            *(sbyte*)(*(int*)d + 2) = 0;
            Module1.UpdateStringLength((AnsiString.WriteTo*)writeTo);
            Assert.Equal(2, *(int*)((int)d + 4));

            Module1.DestroyString(c);
            Assert.Equal(0, *(int*)c);
            Assert.Equal(0, *(int*)((int)c + 4));

            sbyte* path = (sbyte*)Module1.@new(32U);
            Module1.RF_STRCAT(Module1.RF_STRCPY(path, A("C:\\fax"), 16), A("\\out"), 16);
            Assert.Equal(0U, Module1.SetTrailingBackslash(path, 16U, 1));
            Assert.Equal("C:\\fax\\out\\", S(path));
            Module1.RF_STRCAT(path, A(new string('z', 20)), 16);
            Assert.Equal(0, path[16]);
            Assert.Equal(255, S(Module1.CopyString256((Chars256*)Module1.@new(256U), A(new string('y', 300)))).Length);
        }

        [Fact]
        public void ContainersAreMadeAndEmptiedOnTheHeap()
        {
            int tree = *(int*)Module1.InitStringTree((StringSet*)Module1.@new(8U));
            Assert.Equal(tree, *(int*)(tree + 4));
            Assert.Equal(1, *(sbyte*)(tree + 13));
            int list = *(int*)Module1.InitList((List*)Module1.@new(8U));
            Assert.Equal(list, *(int*)list);
            int map = *(int*)Module1.InitMap((Map*)Module1.@new(8U));
            Assert.Equal(map, *(int*)(map + 8));

            // A container whose proxy lists two iterators.
            int* proxy = (int*)Module1.@new(8U);
            int* first = (int*)Module1.@new(8U);
            int* second = (int*)Module1.@new(8U);
            proxy[1] = (int)first;
            first[0] = second[0] = (int)proxy;
            first[1] = (int)second;
            int* container = (int*)Module1.@new(4U);
            *container = (int)proxy;
            Module1.OrphanIterators((IteratorOwner*)container);
            Assert.Equal(0, first[0] | second[0] | proxy[1]);
            Module1.FreeContainerProxy((ProxyOwner*)container);
            Assert.Equal(0, *container);

            CRFDatabase* db = (CRFDatabase*)Module1.ConstructString((AnsiString*)Module1.@new(20U), "fax database");
            Module1.DeleteDatabase(db, 0U);
            Assert.Equal(0, *(int*)db);
            int* pdb = (int*)Module1.@new(4U);
            *pdb = (int)db;
            Module1.ReleaseDatabase((CRFDatabase**)pdb);
            Assert.Equal(0, *pdb);
        }

        [Fact]
        public void SettingsReadWhatWasWrittenAndFailOnAMissingValue()
        {
            HKEY__* hKey;
            Advapi32.RegOpenKeyExA(Advapi32.HKEY_LOCAL_MACHINE, A("Software\\Test"), 0U, 0x20006U, &hKey);
            int* key = (int*)Module1.@new(8U);
            *key = (int)hKey;
            Assert.Equal(0, Module1.SetRegStringValue((ATL.CRegKey*)key, A("Name"), A("fax"), 1U));
            Assert.Equal(13, Module1.SetRegStringValue((ATL.CRegKey*)key, A("Name"), null, 1U));
            Module1.CloseRegKey((ATL.CRegKey*)key);
            Assert.Equal(0, *key);

            sbyte* value = (sbyte*)Module1.@new(16U);
            Assert.Equal(0, Module1.regGetString(A("Software\\Test\\Name"), value, 16U));
            Assert.Equal("fax", S(value));
            Assert.Equal(2, Module1.regGetNumber(A("Software\\Test\\Missing"), (uint*)value));
            Assert.Equal(13, Module1.regGetNumber(A("Software\\Test\\Name"), (uint*)value));
        }

        [Fact]
        public void CallingCardTableIsLoadedFromTheRegistry()
        {
            SetValue("Software\\DocTransportNET", "CallingCards", 3U, A("card 1;card 2"), 14U);
            Module1.InitCallingCardTable();
            Assert.Equal("card 1;card 2", S(Module1.g_pszCallingCards));
            Module1.FreeCallingCardTable();
            Assert.True(Module1.g_pszCallingCards == null);
            Module1.DeinitCallingCardTable();
            Assert.True(Module1.g_hCallingCardMutex == null);
        }

        [Fact]
        public void FileVersionHoldsTheProgramsPathAndVersion()
        {
            int c = (int)Module1.@new(3984U);
            Module1.ConstructFileVersion((CFileVersion*)c, null);
            System.Version version = typeof(Module1).Assembly.GetName().Version;
            Assert.Equal(typeof(Module1).Assembly.Location, S((void*)(c + 3724)));
            Assert.Equal(new[] { version.Major, version.Minor, version.Build, version.Revision },
                new int[] { *(short*)(c + 588), *(short*)(c + 590), *(short*)(c + 592), *(short*)(c + 594) });
            Assert.NotEqual(0, *(int*)(c + 596));
            Module1.DestroyFileVersion((CFileVersion*)c);
            Assert.Equal(0, *(int*)(c + 596));
        }

        [Fact]
        public void ExitReportsAndFreesWhatTheQueuesHold()
        {
            Module1.InitService();
            Module1.ScheduleVMNotify(A("note"), A("user1"), A("{guid-1}"));
            Assert.Contains("user1 {guid-1}", Output(Module1.ReportAndFreeAll));
            Assert.Equal(0L, *(long*)((int)Module1.g_pVMNotifyQueue + 4));
            Assert.Equal("", Output(Module1.ReportAndFreeAll));
        }

        [Fact]
        public void StateIsReadOnceAndTestedEachTime()
        {
            uint* value = (uint*)Module1.@new(4U);
            *value = 1U;
            SetValue("Software\\DocTransportNET", "State", 4U, value, 4U);
            Module1.g_ulCachedState = uint.MaxValue;
            Assert.True(Module1.IsStateActive());
            *value = 0U;
            SetValue("Software\\DocTransportNET", "State", 4U, value, 4U);
            Assert.Equal(1, Module1.GetCachedState());
            Assert.False(Module1.IsStateActive());
        }
    }
}
