/*
 * Checks connect SLA as the percent of replies lost, 3 of 4 answered giving 25, and performance
 * SLA as the mean.
 */
using System.Collections.Generic;
using Garralor.Network;
using Xunit;

public class SlaCalcTests
{
    [Fact]
    public void ConnectSlaIsTheShareOfLostRepliesAndPerformanceSlaTheAverage()
    {
        Assert.Equal(25f, SlaCalc.CalculateConnectSla(3, 4));
        Assert.Equal(20, SlaCalc.CalculatePerformanceSla(new List<int> { 10, 20, 30 }));
    }
}
