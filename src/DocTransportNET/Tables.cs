/*
 * Keeps destination tables in Database.DestinationTables, keyed by the name at +4 of a 1396-byte
 * info record, each with a record copy and an ordered list of entry strings. PutList and GetList
 * convert between those lists and the zero-separated buffers callers pass, and every
 * list-returning call ends in PutList. The file also reads the queue names from the registry
 * through regGetValue and totals Database.Activities into counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace DocTransportNET
{
    internal partial class Module1
    {
        // Names and entries travel as zero-separated lists that end in an empty string. A buffer too
        // small returns ERROR_MORE_DATA (234), a table that does not exist ERROR_FILE_NOT_FOUND (2).
        internal static unsafe uint PutList(IEnumerable<string> items, sbyte* pszz, int lMaxBytes, int* plBytes)
        {
            // Example: {"a", "bc"} becomes "a\0bc\0\0", 6 bytes; an empty set becomes a single
            // zero byte.
            byte[] list = Encoding.Default.GetBytes(string.Concat(items.Select(s => s + "\0")) + "\0");
            *plBytes = list.Length;
            // The needed size is already in *plBytes, so a caller told 234 can retry with that
            // much; nothing is written.
            if (list.Length > lMaxBytes)
                return 234;
            Marshal.Copy(list, 0, (IntPtr)pszz, list.Length);
            return 0;
        }

        internal static unsafe List<string> GetList(sbyte* pszz, int lBytes)
        {
            List<string> items = new List<string>();
            // Stops at lBytes or at the empty string: "a\0bc\0\0" yields "a" at 0 and "bc" at 2,
            // then the zero at 5 ends it.
            for (int i = 0; i < lBytes && pszz[i] != 0; i += lstrlenA(pszz + i) + 1)
                items.Add(new string(pszz + i));
            return items;
        }

        internal static unsafe uint dtSaveDestinationTableInfo(DestinationTableInfo* pInfo)
        {
            string name = new string((sbyte*)((int)pInfo + 4));
            if (!Database.DestinationTables.TryGetValue(name, out var table))
                Database.DestinationTables[name] = table = (new byte[1396], new List<string>());
            // Info and Entries are references, so writing through the tuple copy changes the
            // stored table.
            Marshal.Copy((IntPtr)pInfo, table.Info, 0, 1396);
            return 0;
        }

        internal static unsafe uint dtLoadDestinationTableInfo(sbyte* pszTableName, DestinationTableInfo* pInfo)
        {
            if (!Database.DestinationTables.TryGetValue(new string(pszTableName), out var table))
                return 2;
            Marshal.Copy(table.Info, 0, (IntPtr)pInfo, 1396);
            return 0;
        }

        internal static unsafe uint dtDeleteDestinationTableInfo(DestinationTableInfo* pInfo)
        {
            return Database.DestinationTables.Remove(new string((sbyte*)((int)pInfo + 4))) ? 0U : 2U;
        }

        internal static unsafe uint dtLoadDestinationTableNames(sbyte* pszNames, int lMaxBytes, int* plBytes)
        {
            return PutList(Database.DestinationTables.Keys, pszNames, lMaxBytes, plBytes);
        }

        internal static unsafe uint dtInsertDestinationTableEntries(sbyte* pszTableName, sbyte* pszzEntries, int lBytes)
        {
            if (!Database.DestinationTables.TryGetValue(new string(pszTableName), out var table))
                return 2;
            // Entries are appended in order; duplicates are kept.
            table.Entries.AddRange(GetList(pszzEntries, lBytes));
            return 0;
        }

        internal static unsafe uint dtDeleteDestinationTableEntries(sbyte* pszTableName, sbyte* pszzEntries, int lBytes)
        {
            if (!Database.DestinationTables.TryGetValue(new string(pszTableName), out var table))
                return 2;
            foreach (string entry in GetList(pszzEntries, lBytes))
                table.Entries.Remove(entry);
            return 0;
        }

        // lNum entries from iStart on, or all of them where lNum is 0.
        internal static unsafe uint dtLoadDestinationTableEntries(sbyte* pszTableName, sbyte* pszzEntries, int lMaxBytes, int iStart, int lNum, int* plBytes, int* plNum)
        {
            if (!Database.DestinationTables.TryGetValue(new string(pszTableName), out var table))
                return 2;
            // Example: five entries with iStart 2 and lNum 0 give the last three; an iStart past
            // the end gives none.
            List<string> entries = table.Entries.Skip(iStart).Take(lNum != 0 ? lNum : int.MaxValue).ToList();
            // The count is set even when PutList then finds the buffer too small.
            if (plNum != null)
                *plNum = entries.Count;
            return PutList(entries, pszzEntries, lMaxBytes, plBytes);
        }

        // The queue names that the registry lists, as a REG_MULTI_SZ.
        internal static unsafe int GetCurrentQueues(sbyte* pszNames, int* plMaxNames)
        {
            int result;
            fixed (byte* pszPath = "Software\\DocTransportNET\\Queues\0"u8)
                result = regGetValue((sbyte*)pszPath, pszNames, (uint)*plMaxNames, 7U);
            if (result == 0)
            {
                // Walks the names to the final empty string: "a\0bc\0\0" steps n 0, 2, 5, so 6
                // bytes used are returned through plMaxNames.
                int n = 0;
                while (pszNames[n] != 0)
                    n += lstrlenA(pszNames + n) + 1;
                *plMaxNames = n + 1;
            }
            return result;
        }

        internal static unsafe uint ActLogGetStatus(uint* pulCounterStartDate, uint* pulPagesSent, uint* pulFaxesSent, uint* pulPagesRcvd, uint* pulFaxesRcvd, uint* pulIPPlusFaxesSent, uint* pulIPPlusFaxesRcvd)
        {
            *pulCounterStartDate = *pulPagesSent = *pulFaxesSent = *pulPagesRcvd = *pulFaxesRcvd = *pulIPPlusFaxesSent = *pulIPPlusFaxesRcvd = 0;
            foreach (var activity in Database.Activities)
            {
                // Keeps the earliest date, with 0 meaning none seen yet.
                if (*pulCounterStartDate == 0 || activity.Date < *pulCounterStartDate)
                    *pulCounterStartDate = activity.Date;
                *(activity.Received ? pulPagesRcvd : pulPagesSent) += activity.Pages;
                *(activity.Received ? pulFaxesRcvd : pulFaxesSent) += 1;
                // One sent three-page fax over IP adds 3 to pages sent, 1 to faxes sent and 1 to
                // IP faxes sent.
                if (activity.OverIP)
                    *(activity.Received ? pulIPPlusFaxesRcvd : pulIPPlusFaxesSent) += 1;
            }
            return 0;
        }
    }
}
