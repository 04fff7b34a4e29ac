/*
 * Tests for Scheduler driven by ActionPlanner while SystemTime is pinned. xUnit creates a new
 * instance for each test, so the constructor pins the clock at Now and Dispose resets it around
 * every test. Schedule times are therefore worked out against one fixed instant. Daily schedules
 * take a comma-separated weekday list, and the tests check firing as well as the EventTime each
 * schedule moves to next.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.EventScheduler20;
using Xunit;

namespace DaltaFen.Tests.Foundation
{
    /// <summary>
    /// Shares the Foundation collection because the constructor sets the static SystemTime, which
    /// other collection members also set.
    /// </summary>
    [Collection("Foundation")]
    public class SchedulerTests : IDisposable
    {
        // A Wednesday noon; the clock stands still, only the planner's timer runs.
        private static readonly DateTime Now = new DateTime(2025, 1, 15, 12, 0, 0);
        /// <summary>
        /// Every weekday is enabled.
        /// </summary>
        private const string AllDays = "mon, tue, wed, thu, fri, sat, sun";

        public SchedulerTests()
        {
            SystemTime.SetTime(Now);
        }

        public void Dispose()
        {
            SystemTime.Reset();
        }

        [Fact]
        public void Daily_and_one_time_schedules_fire_through_the_planner()
        {
            var daily = new ManualResetEventSlim();
            var once = new ManualResetEventSlim();
            using (var scheduler = new Scheduler(new ActionPlanner()))
            {
                // The one-time schedule is due after 300 ms and the daily one after one second, so
                // both should fire well inside the waits.
                var dailySchedule = new DailySchedule(daily.Set, Now.AddSeconds(1), AllDays);
                scheduler.AddSchedule(dailySchedule);
                scheduler.AddSchedule(new OneTimeSchedule(once.Set, Now.AddMilliseconds(300)));

                Assert.True(once.Wait(10000));
                Assert.True(daily.Wait(10000));
                // After firing, the daily schedule moves to the same time on the next day.
                // SpinUntil allows for that update landing on the planner's thread after the
                // action has run.
                Assert.True(SpinWait.SpinUntil(() => dailySchedule.EventTime == Now.AddDays(1).AddSeconds(1), 10000));
                // The one-time schedule has been dropped after firing, leaving only the daily one.
                Assert.Equal(new[] { dailySchedule }, scheduler.GetSchedules().ToArray());
            }
        }

        [Theory]
        [InlineData(11, AllDays, 1)]    // already past today: tomorrow, not at once
        [InlineData(13, "sat", 3)]      // disabled weekdays are skipped
        public void Daily_schedule_waits_for_its_next_enabled_day(int hour, string days, int daysAhead)
        {
            int fired = 0;
            using (var scheduler = new Scheduler(new ActionPlanner()))
            {
                // For hour 11, an hour before Now, the next run is tomorrow at 11:00 and nothing
                // fires. For hour 13 on "sat", the Wednesday and the days before Saturday are
                // skipped, three days ahead.
                scheduler.AddSchedule(new DailySchedule(() => fired++, Now.Date.AddHours(hour), days));

                Assert.Equal(0, fired);
                Assert.Equal(Now.Date.AddDays(daysAhead).AddHours(hour), scheduler.GetSchedules().Single().EventTime);
            }
        }

        [Fact]
        public void A_one_time_schedule_already_due_runs_at_once_and_is_dropped()
        {
            int fired = 0;
            using (var scheduler = new Scheduler(new ActionPlanner()))
            {
                // A time a minute in the past is due at once: fired is already 1 when AddSchedule
                // returns, and the schedule is gone.
                scheduler.AddSchedule(new OneTimeSchedule(() => fired++, Now.AddMinutes(-1)));

                Assert.Equal(1, fired);
                Assert.Empty(scheduler.GetSchedules());
            }
        }

        [Fact]
        public void A_schedule_may_be_added_while_the_planner_runs_another()
        {
            var firing = new ManualResetEventSlim();
            var scheduler = new Scheduler(new ActionPlanner());
            // The action signals and then holds the planner for 300 ms, so the next AddSchedule
            // happens while it is still running.
            scheduler.AddSchedule(new OneTimeSchedule(() => { firing.Set(); Thread.Sleep(300); }, Now.AddMilliseconds(50)));

            Assert.True(firing.Wait(10000));
            // Adding from another task must complete rather than wait behind the running action.
            Assert.True(Task.Run(() => scheduler.AddSchedule(new OneTimeSchedule(() => { }, Now.AddHours(1)))).Wait(10000));
            // By now the first schedule has fired and been dropped, so only the new one remains.
            Assert.Equal(Now.AddHours(1), scheduler.GetSchedules().Single().EventTime);
            scheduler.Dispose();
        }

        [Fact]
        public void A_schedule_a_month_ahead_waits_for_its_time()
        {
            int fired = 0;
            using (var scheduler = new Scheduler(new ActionPlanner()))
            {
                // Thirty days ahead the schedule neither fires nor is dropped; it stays queued.
                scheduler.AddSchedule(new OneTimeSchedule(() => fired++, Now.AddDays(30)));

                Assert.Equal(0, fired);
                Assert.Single(scheduler.GetSchedules());
            }
        }

        [Fact]
        public void Days_of_week_read_any_case_and_spacing_and_write_back_in_week_order()
        {
            // Case and spaces are ignored, and the unknown "xyz" is skipped, as the ToString
            // result shows.
            DaysOfWeek days = DaysOfWeek.FromString(" FRI,mon , Wed,xyz");

            Assert.Equal("mon, wed, fri", days.ToString());
            // Now plus one day is a Thursday, which is not in the list.
            Assert.False(days.IsEnabled(Now.AddDays(1)));
        }
    }
}
