// Stand-in for the fax database server: its tables, in memory. It starts empty; the module and other
// programs (the tests) write the rows.
using System;
using System.Collections.Generic;

namespace DocTransportNET
{
    internal static class Database
    {
        // Dialing rules: CDTDialingRules.INFOTYPE records (1073 bytes) on the module's heap, in order.
        internal static readonly List<IntPtr> DialingRules = new List<IntPtr>();

        // Destination tables by name: the 1396-byte info record and the entries.
        internal static readonly Dictionary<string, (byte[] Info, List<string> Entries)> DestinationTables = new Dictionary<string, (byte[], List<string>)>(StringComparer.OrdinalIgnoreCase);

        // Activities: when (seconds since 1970), which way, how many pages, and whether over IP.
        internal static readonly List<(uint Date, bool Received, uint Pages, bool OverIP)> Activities = new List<(uint, bool, uint, bool)>();
    }
}
