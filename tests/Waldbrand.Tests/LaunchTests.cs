/*
 * Launch tests on a fresh install. The first start shows the location notice before any web view
 * exists. OK leads to main.htm with the WB_SN topic subscribed and WB_SN_Test not. A MessageBox
 * answered "Nein" yields Negative. A later start after two denials skips the notice. The UTM
 * conversion is checked against two reference points.
 */
using System.Linq;
using Android;
using Android.App;
using Firebase.Messaging;
using Xunit;

namespace Waldbrand.Tests
{
    public class LaunchTests : AppTest
    {
        [Fact]
        public void LaunchShowsNoticeThenMainPageAndSubscribesTopicsAndPromptsCanBeDeclined()
        {
            // Start rather than Launch, so the notice can be inspected before anything answers it.
            Start();
            Assert.Equal("Waldbrandgefahr Sachsen Datenschutz Standort", AlertDialog.Current.Title);
            Assert.Null(Phone.CurrentWebView);

            Do("button OK", MainPageShown);
            Assert.Equal("file:///android_asset/Content/Waldbrand/main.htm", Phone.CurrentWebView.Url);
            Assert.Equal("ActivityMain", PageName);
            Assert.Contains("WB_SN", FirebaseMessaging.Instance.Topics);
            Assert.DoesNotContain("WB_SN_Test", FirebaseMessaging.Instance.Topics);

            var answer = MessageBox.Show(Activity, "Frage", "Text", "Ja", "Nein");
            // MessageBox.Show returns a task, so Do waits for it to complete after the tap.
            Do("button Nein", () => answer.IsCompleted);
            Assert.Equal(MessageBox.MessageBoxResult.Negative, answer.Result);
        }

        [Fact]
        public void NoticeStaysAwayAfterAnAnswerWithoutRationale()
        {
            Launch();
            Do("deny");
            Do("deny"); // the second denial: Android shows no rationale any more

            // This is a second MainActivity on the same application and database, so it sees the
            // earlier denials.
            Start();
            Assert.Null(AlertDialog.Current);
            Assert.Equal("ActivityMain", PageName);
        }

        [Fact]
        public void LongLatToUtmMatchesReferencePoints()
        {
            var utm = new LongLatToUtm();
            // Reference values from an independent Krüger-series computation (WGS84).
            utm.ToUTM(13.74, 51.05, out double e, out double n, out double zone, out string letter);
            // Values are rounded to whole metres before comparing. Zone is floor((13.74 + 180) /
            // 6) + 1 = 33, and 51.05° N lies in band U (48–56° N). For the second point, (−74.0445
            // + 180) / 6 = 17.66 gives zone 18, and 40.69° N lies in band T.
            Assert.Equal((411683, 5656140, 33, "U"), (System.Math.Round(e), System.Math.Round(n), zone, letter));
            utm.ToUTM(-74.0445, 40.6892, out e, out n, out zone, out letter);
            Assert.Equal((580736, 4504695, 18, "T"), (System.Math.Round(e), System.Math.Round(n), zone, letter));
        }
    }
}
