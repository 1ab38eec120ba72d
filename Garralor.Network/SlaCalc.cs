/*
 * Computes ping summary figures: the failure percentage from reply and try counts, and the integer
 * mean of response times.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garralor.Network
{
    public static class SlaCalc
    {
        public static float CalculateConnectSla(int replies, int tries)
        {
            return (1.0f - (float)replies / tries) * 100.0f;
        }

        public static int CalculatePerformanceSla(List<int> times)
        {
            return times.Aggregate(0, (current, t) => current + t) / times.Count;
        }
    }
}
