// Stand-in for the licence library's channel reservation cache. It never holds a reservation,
// so no channel reservation is ever valid.
using System;

namespace DocTransportNET
{
    internal class ChannelsReservationCache
    {
        internal bool HasReservation => false;

        internal ChannelsReservation GetReservation() => throw new InvalidOperationException("no reservation");
    }

    internal class ChannelsReservation
    {
        internal Requested Request;
        internal Responded Response;

        internal class Requested
        {
            internal int Channels;
            internal int OemChannels;
        }

        internal class Responded
        {
            internal DateTime Expiration;
        }
    }
}
