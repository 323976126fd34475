using System;
using DallaVo.Timing;
using Xunit;

namespace Tests
{
    public class TimingTests
    {
        [Fact]
        public void UnixTimeRoundTripsThroughDateTime()
        {
            DateTime when = new DateTime(2020, 5, 17, 12, 30, 0, DateTimeKind.Utc);
            UnixTime unix = UnixTime.FromDateTime(when);
            Assert.Equal(1589718600.0, unix.TotalSeconds);
            Assert.Equal(when, UnixTime.FromSeconds(unix.TotalSeconds).DateTime);
        }
    }
}
