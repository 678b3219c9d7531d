/*
 * Tests dialing-rule walks, downed-server tracking and rule tests against three rules placed in
 * the stub database. Each test gets fresh out-parameter blocks on the module's heap and starts
 * after LCRResetDownedServers, and FindDownedServer passes all of those blocks and returns its
 * status.
 */
using System;
using Xunit;
using static DocTransportNET.Tests.Heap;

namespace DocTransportNET.Tests
{
    public unsafe class RoutingTests
    {
        readonly void** context = (void**)Module1.@new(8U);
        readonly uint* rule = (uint*)Module1.@new(4U);
        readonly byte* server = (byte*)Module1.@new(48U);
        readonly ushort* protocol = (ushort*)Module1.@new(2U);
        readonly byte* reason = (byte*)Module1.@new(256U);
        readonly uint* restore = (uint*)Module1.@new(4U);

        // Rules 1 and 3 route to SRV1, rule 2 to SRV2.
        public RoutingTests()
        {
            Module1.InitService();
            Module1.LCRResetDownedServers();
            Database.DialingRules.Clear();
            foreach ((uint id, string name) in new[] { (1U, "SRV1"), (2U, "SRV2"), (3U, "SRV1") })
            {
                // Each 1073-byte record holds the rule id at +48 and the server name at +52, up to
                // 47 characters and a zero.
                int r = (int)Module1.@new(1073U);
                *(uint*)(r + 48) = id;
                Kernel32.lstrcpynA((sbyte*)(r + 52), A(name), 48);
                *(ushort*)(r + 100) = 3;
                *(byte*)(r + 1072) = 1;
                Database.DialingRules.Add((IntPtr)r);
            }
        }

        uint FindDownedServer(int mode)
        {
            return Module1.FindDownedServer(null, context, mode, rule, server, protocol, reason, restore);
        }

        [Fact]
        public void WalkReturnsEachRuleThenOneAndShowsADisabledRule()
        {
            Module1.DisableDialingRule(2U);
            int data = (int)Module1.@new(1028U);
            ushort* count = (ushort*)Module1.@new(2U);
            // The walk gives status 0 for each rule, with its id at +4 of the data, then 1 past
            // the last rule; a disabled rule has bit 0x400 set in the flags at +120.
            Assert.Equal(0U, Module1.FindFirstRule(null, context, (ruledata*)data, count));
            Assert.Equal(3, *count);
            Assert.Equal(1U, *(uint*)(data + 4));
            Assert.Equal(0U, Module1.FindNextRule(null, (void*)*(int*)context, (ruledata*)data));
            Assert.Equal(2U, *(uint*)(data + 4));
            Assert.Equal(0x400, *(int*)(data + 4 + 116) & 0x400);
            Assert.Equal(0U, Module1.FindNextRule(null, (void*)*(int*)context, (ruledata*)data));
            Assert.Equal(0, *(int*)(data + 4 + 116) & 0x400);
            Assert.Equal(1U, Module1.FindNextRule(null, (void*)*(int*)context, (ruledata*)data));
            Module1.FindCloseRule(null, context);
            Assert.Equal(0, *(int*)context);
        }

        [Fact]
        public void DownedServerIsListedUntilReset()
        {
            Assert.Equal(1U, FindDownedServer(0));
            Assert.Equal(2U, FindDownedServer(1));
            // srv1 matches SRV1 regardless of case; mode 0 then reports rule 1, and mode 1 goes on
            // to rule 3, the next rule to that server, then gives 1 when none is left.
            Module1.MarkServerDown(A("srv1"), 7, A("no answer"), false, 0U, null);
            Assert.Equal(0U, FindDownedServer(0));
            Assert.Equal((1U, "srv1", 7, "no answer"), (*rule, S(server), *protocol, S(reason)));
            // The restore time is in seconds since 1970 and lies ahead of now.
            Assert.True(*restore > (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Assert.Equal(0U, FindDownedServer(1));
            Assert.Equal(3U, *rule);
            Assert.Equal(1U, FindDownedServer(1));
            Assert.Equal(0U, FindDownedServer(2));
            Assert.Equal(0, *(int*)context);
            Module1.ResetDownedServers(null);
            Assert.Equal(1U, FindDownedServer(0));
        }

        [Fact]
        public void RuleTestGivesALinePerRule()
        {
            // Disabling the peer-to-peer use of rule 3 leaves SRV1 listed as down with reason
            // refused and restore time 0, and rule 1, which also routes to SRV1, shows as
            // disabled.
            Module1.DisableP2PDialingRules(3U, A("refused"));
            Assert.Equal(0U, Module1.RunRuleTest(null, context));
            void* test = (void*)*(int*)context;
            Assert.Equal(0U, Module1.GetRuleTestResults(null, test, rule, reason));
            Assert.Equal((1U, "Rule 1 to SRV1: disabled, server down"), (*rule, S(reason)));
            Assert.Equal(0U, Module1.GetRuleTestResults(null, test, rule, reason));
            Assert.Equal("Rule 2 to SRV2: enabled, server up", S(reason));
            Assert.Equal(0U, Module1.GetRuleTestResults(null, test, rule, reason));
            // Each call returns one line, then 1 after the third rule; a null test handle, or
            // closing a context that is already closed, gives 2.
            Assert.Equal(1U, Module1.GetRuleTestResults(null, test, rule, reason));
            Assert.Equal(2U, Module1.GetRuleTestResults(null, null, rule, reason));
            Assert.Equal(0U, Module1.CloseRuleTest(null, context));
            Assert.Equal(2U, Module1.CloseRuleTest(null, context));

            Assert.Equal(0U, FindDownedServer(0));
            Assert.Equal(("refused", 0U), (S(reason), *restore));
        }

        [Fact]
        public void NoChannelReservationIsValid()
        {
            // The stub cache never holds a reservation, so the answer is false for any channel
            // count.
            Assert.False(Module1.HasValidChannelsReservation(new ChannelsReservationCache(), 1));
        }
    }
}
