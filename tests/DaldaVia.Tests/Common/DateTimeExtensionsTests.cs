/*
 * Checks the week and month boundaries around a Sunday afternoon, each returned as midnight of the
 * boundary day.
 */
using System;
using DaldaVia.Common;
using Xunit;

namespace DaldaVia.Tests.Common
{
    public class DateTimeExtensionsTests
    {
        [Fact]
        public void Weeks_and_months_start_and_end_at_midnight_of_their_first_and_last_days()
        {
            // 3 March 2024 is a Sunday. With weeks starting Monday its week runs from 26 February
            // to that day; with weeks starting Sunday the week begins on that same day.
            var sunday = new DateTime(2024, 3, 3, 15, 30, 0);

            Assert.Equal(new DateTime(2024, 2, 26), sunday.FirstDayOfWeek(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2024, 3, 3), sunday.LastDayOfWeek(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2024, 3, 3), sunday.FirstDayOfWeek(DayOfWeek.Sunday));
            Assert.Equal(new DateTime(2024, 3, 1), sunday.FirstDayOfMonth());
            // 2024 is a leap year, so February ends on the 29th.
            Assert.Equal(new DateTime(2024, 2, 29), new DateTime(2024, 2, 10, 8, 0, 0).LastDayOfMonth());
        }
    }
}
