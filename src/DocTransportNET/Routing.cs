using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DocTransportNET
{
    internal partial class Module1
    {
        // A rule (CDTDialingRules.INFOTYPE): its LCRROUTEENTRY at +48 with the rule's id at +48, the
        // server at +52 and the protocol at +100; the enabled byte at +1072.
        // The downed servers: 186-byte records, rule at +0, server +4, protocol +52, reason +54, restore time +182.
        internal static unsafe DOWNSRVREASON* g_pDownServers;
        internal static int g_nDownServers;

        // How long a server that is not disabled for good stays down.
        const int ServerDownSeconds = 600;

        internal static int LCRGetRuleCount()
        {
            return Database.DialingRules.Count;
        }

        internal static unsafe int LCRGetRule(int i, LCRROUTEENTRY* pEntry)
        {
            if (i >= Database.DialingRules.Count)
                return 1;
            Buffer.MemoryCopy((void*)((int)Database.DialingRules[i] + 48), pEntry, 1024, 1024);
            return 0;
        }

        internal static unsafe CDTDialingRules.INFOTYPE* FindRule(uint ulDialingRuleID)
        {
            foreach (IntPtr rule in Database.DialingRules)
                if (*(uint*)((int)rule + 48) == ulDialingRuleID)
                    return (CDTDialingRules.INFOTYPE*)rule;
            return null;
        }

        internal static unsafe int LCRDisableDialingRule(uint ulDialingRuleID)
        {
            CDTDialingRules.INFOTYPE* rule = FindRule(ulDialingRuleID);
            if (rule == null)
                return 2;
            *(byte*)((int)rule + 1072) = 0;
            UpdateRuleFlag(rule);
            return 0;
        }

        // The rule's server is down for good, with the reason, and so are all the rules that route to it.
        internal static unsafe int LCRDisableP2PDialingRules(uint ulDialingRuleID, sbyte* pszReason)
        {
            CDTDialingRules.INFOTYPE* rule = FindRule(ulDialingRuleID);
            if (rule == null)
                return 2;
            return MarkServerDownUpdate((sbyte*)((int)rule + 52), *(ushort*)((int)rule + 100), pszReason, 1, 0U, null, 0);
        }

        // Records the server down for each rule that routes to it; disabled for good, the rules are disabled too.
        internal static unsafe int MarkServerDownUpdate(sbyte* pszDestServer, ushort usProtocol, sbyte* pszReason, int bPermDisable, uint ulDisableReason, sbyte* pszMLAcct, int bUpdate)
        {
            foreach (IntPtr rule in Database.DialingRules)
            {
                if (_strnicmp((sbyte*)((int)rule + 52), pszDestServer, 48U) != 0)
                    continue;
                int i = 0;
                while (i < g_nDownServers && *(int*)((int)g_pDownServers + i * 186) != *(int*)((int)rule + 48))
                    i++;
                if (i == g_nDownServers)
                {
                    DOWNSRVREASON* list = (DOWNSRVREASON*)calloc((uint)i + 1U, 186U);
                    Buffer.MemoryCopy(g_pDownServers, list, i * 186, i * 186);
                    free(g_pDownServers);
                    g_pDownServers = list;
                    g_nDownServers = i + 1;
                }
                int entry = (int)g_pDownServers + i * 186;
                *(int*)entry = *(int*)((int)rule + 48);
                lstrcpynA((sbyte*)(entry + 4), pszDestServer, 48);
                *(ushort*)(entry + 52) = usProtocol;
                lstrcpynA((sbyte*)(entry + 54), pszReason, 128);
                *(int*)(entry + 182) = bPermDisable != 0 ? 0 : _time32(null) + ServerDownSeconds;
                if (bPermDisable != 0)
                    LCRDisableDialingRule(*(uint*)((int)rule + 48));
            }
            return 0;
        }

        // A copy that the caller frees.
        internal static unsafe void GetDownServerList(DOWNSRVREASON** ppList, int* pCount)
        {
            void* list = g_nDownServers != 0 ? calloc((uint)g_nDownServers, 186U) : null;
            Buffer.MemoryCopy(g_pDownServers, list, g_nDownServers * 186, g_nDownServers * 186);
            *(int*)ppList = (int)list;
            *pCount = g_nDownServers;
        }

        internal static unsafe void LCRResetDownedServers()
        {
            free(g_pDownServers);
            g_pDownServers = null;
            g_nDownServers = 0;
        }

        // Tests every rule into a context of type 5: 80-byte lines at +4, their count at +8, the next at +12.
        internal static unsafe uint RunRuleTest(void* rpc_handle, void** pphContext)
        {
            uint connection = AcceptConnection(rpc_handle);
            if (connection != 0U)
                return connection;
            int count = Database.DialingRules.Count;
            RULEDIAGS* lines = (RULEDIAGS*)calloc((uint)count, 80U);
            for (int i = 0; i < count; i++)
            {
                int rule = (int)Database.DialingRules[i];
                bool down = false;
                for (int j = 0; j < g_nDownServers; j++)
                    down |= *(int*)((int)g_pDownServers + j * 186) == *(int*)(rule + 48);
                string line = string.Format("Rule {0} to {1}: {2}, server {3}", *(uint*)(rule + 48), new string((sbyte*)(rule + 52)), *(byte*)(rule + 1072) != 0 ? "enabled" : "disabled", down ? "down" : "up");
                byte[] text = Encoding.Default.GetBytes(line);
                Marshal.Copy(text, 0, (IntPtr)((int)lines + i * 80), Math.Min(text.Length, 79));
            }
            RULETST_CONTEXT_TYPE* context = (RULETST_CONTEXT_TYPE*)MIDL_user_allocate(16U);
            *(int*)context = 5;
            *(int*)((int)context + 4) = (int)lines;
            *(int*)((int)context + 8) = count;
            *(int*)pphContext = (int)context;
            return 0;
        }
    }
}
