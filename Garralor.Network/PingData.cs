/*
 * Carries the outcome of one ping: success, replying address, round-trip milliseconds, TTL,
 * don't-fragment flag and payload size.
 */
using System.Net;

namespace Garralor.Network
{
    public class PingData
    {
        public bool AmIUp { get; set; }
        public IPAddress Address { get; set; }
        public IPAddress Gateway { get; set; }
        public long RoundTrip { get; set; }
        public int Ttl { get; set; }
        public bool DontFragment { get; set; }
        public int BufferLength { get; set; }
    }
}
