/*
 * Level download tests against a LevelServer on a free loopback port. Each test rewrites the data
 * file and points both level URLs of the app at the server. Results are checked in two places: the
 * database rows and the fillLevel and do_fancy scripts on the main page. Cases cover the timer's
 * first load, reloading only stale data, keeping old data offline, a malformed row and a date
 * rollover.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Waldbrand.Droid;
using Xunit;

namespace Waldbrand.Tests
{
    public class LevelTests : AppTest
    {
        readonly LevelServer.Server server;
        readonly string dataFile;
        readonly string today = Func.date2String(0, DateTime.Now);

        public LevelTests()
        {
            // Port 0 lets the system choose a free port; the probe is stopped so the server can
            // bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            dataFile = Path.Combine(Home, "levels.txt");
            Data(2);
            server = new LevelServer.Server(port, dataFile);
            server.Start();
            // The {0}, {1} and {2} slots fill the V, R and D fields that Answer reads.
            Vars.gUrlLevel = Vars.gUrlLevel2 = "http://127.0.0.1:" + port + "/scripts/WBAPP.EXE?WBLEV?V={0}?R={1}?D={2}";
        }

        /// <summary>Level data of regions 1 to 31, today -3 to +3, all at one level, and extra lines.</summary>
        void Data(int level, params string[] extra)
        {
            // Writes 31 regions × offsets −3..3 = 217 lines such as "WB_SN|5|-3|2", then any extra
            // lines.
            File.WriteAllLines(dataFile, Enumerable.Range(1, 31)
                .SelectMany(r => Enumerable.Range(-3, 7).Select(o => "WB_SN|" + r + "|" + o + "|" + level)).Concat(extra));
        }

        /// <summary>
        /// A null result becomes an empty array, so count asserts fail rather than throw.
        /// </summary>
        static int[] StoredLevels() => (Func.getDBLevels(Vars.gDB) ?? new()).Select(l => l.level.Value).ToArray();

        void Download()
        {
            // Waits until no level load is busy and levelLastUpdt exists. Once a first load has
            // stored that key, only the busy flag still holds the wait.
            Do("map_actualize", () => Vars.gIsBusyLoadLevels == 0 && Stored("levelLastUpdt") != null);
        }

        /// <summary>
        /// Backdating levelLastUpdt by three days makes the next map_actualize count the data as
        /// stale.
        /// </summary>
        void MakeStale() => Func.updtAppSystemAsync(Vars.gDB, 2, new Func.AppSystem { key = "levelLastUpdt", dValue = DateTime.Now.AddDays(-3) }).Wait();

        [Fact]
        public void CompleteStartsTheLevelTimerWhichDownloadsStoresAndShows()
        {
            // The constructor disabled the timer. Start 0 with an infinite period makes it fire
            // exactly once, right away.
            Vars.gTimerLevelStart = 0;
            Vars.gTimerLevelPeriod = Timeout.Infinite;
            Launch();
            WaitFor(() => Stored("mainDate") != null && Scripts().Any(s => s.Contains("fillLevel(")));

            Assert.Equal(31 * 7, StoredLevels().Length);
            string fill = Scripts().Last(s => s.Contains("fillLevel("));
            // Row for region 31, offset 0: the day is D, and the update time is that day at 06:00
            // because offset <= 0 uses its own day. Typ is 0 because the offset is not positive.
            Assert.Contains("WB_SN|31|" + today + "|" + today + " 06:00:00|2|0|", fill);
            Assert.Contains("initMain('" + today + "', '')", fill);
            WaitFor(() => Scripts().Skip(Scripts().IndexOf(fill)).Any(s => s.StartsWith("do_fancy(")));
            // This equals the server's update time for today's row.
            Assert.Equal(DateTime.Today.AddHours(6), Stored("levelLastUpdt").dValue);
        }

        [Fact]
        public void MapActualizeReloadsOnlyStaleData()
        {
            Launch();
            Download();
            Data(3);
            Download();
            // The data now says 3, but the stored data is fresh, so the levels stay 2.
            Assert.All(StoredLevels(), l => Assert.Equal(2, l)); // fresh: no reload

            MakeStale();
            // After MakeStale, the same message reloads all 217 rows at level 3.
            Do("map_actualize", () => StoredLevels().All(l => l == 3));
        }

        [Fact]
        public void OfflineKeepsStoredLevelsAndSaysUnreachable()
        {
            Launch();
            Download();
            Data(3);
            MakeStale();
            // With the phone offline, Download's wait ends on the busy flag alone, because
            // levelLastUpdt is still stored.
            Do("offline");
            Download();
            Assert.All(StoredLevels(), l => Assert.Equal(2, l));

            Do("main_fancy", () => Scripts().Last().StartsWith("do_fancy("));
            Assert.EndsWith(", 0);", Scripts().Last());
        }

        [Fact]
        public void MalformedRowIsSkipped()
        {
            // Both extra rows have four fields, so the server passes them on. The app drops the
            // one whose region is "x" and keeps region 32, giving 218 levels.
            Data(2, "WB_SN|x|0|4", "WB_SN|32|0|4");
            Launch();
            Download();
            Assert.Equal(31 * 7 + 1, StoredLevels().Length);
            Assert.Equal(4, Func.getDBLevels(Vars.gDB).Single(l => l.region_detail == 32).level);
        }

        [Fact]
        public void DateRolloverFillsTheMainDetailAgain()
        {
            Launch();
            Download();
            int before = Scripts().Count(s => s.Contains("fillLevel("));
            // Setting the main date to yesterday makes the next check see a new day.
            Vars.gMainDate = DateTime.Now.AddDays(-1);

            // Called directly with a null state, as one timer tick, because the timers are
            // disabled.
            Func_Droid.checkLevel(null);
            WaitFor(() => Scripts().Count(s => s.Contains("fillLevel(")) > before);
            Assert.Contains("initMain('" + today + "'", Scripts().Last(s => s.Contains("fillLevel(")));
            Assert.Equal(DateTime.Today, Vars.gMainDate.Date);
        }

        public override void Dispose()
        {
            // Closing the listener makes GetContextAsync throw, which ends the server loop.
            server.Stop();
            base.Dispose();
        }
    }
}
