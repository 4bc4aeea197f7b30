/*
 * Tests of push messages and notifications. A push to a subscribed topic posts one notification
 * and stores it. The notifications page lists entries newest first, deletes them, and gets quotes
 * and newlines escaped in its scripts. The settings page shows 31 region levels; storing one
 * subscribes the topic WB_SN + region + level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Util;
using Firebase.Messaging;
using Waldbrand.Droid;
using Xunit;

namespace Waldbrand.Tests
{
    public class NotificationTests : AppTest
    {
        [Fact]
        public void PushToASubscribedTopicIsStoredAndShown()
        {
            Launch();
            // Counting first excludes anything posted during launch.
            int posted = NotificationManager.Posted.Count;
            // The arguments are the topic, then title|message|sent. WB_SN99 is not subscribed, so
            // Single below proves only the WB_SN push was posted.
            Do("push WB_SN99 Nicht|abonniert|14.12.2026 09:00");
            Do("push WB_SN Warnung|Hohe Waldbrandgefahr|14.12.2026 10:00");

            Notification shown = NotificationManager.Posted.Skip(posted).Single();
            Assert.Equal(("wb_notification_channel", "Warnung", "Hohe Waldbrandgefahr"), (shown.ChannelId, shown.Title, shown.Text));
            Assert.Equal(typeof(MainActivity), shown.ContentIntent.Intent.Component);
            // Storing runs asynchronously, so the test waits for id 1 to appear.
            WaitFor(() => Func.getNotificationMaxId(Vars.gDB) == 1);
            Func.Notif stored = Func.getNotification(Vars.gDB, 1);
            Assert.Equal(("WB_SN", "Warnung", "Hohe Waldbrandgefahr", "14.12.2026 10:00"),
                         (stored.notification_topic, stored.notification_title, stored.notification_message, stored.notification_DT_sent));
            // notification_DT is the time of receipt, unlike notification_DT_sent, which carries
            // the pushed text.
            Assert.True(DateTime.Now - stored.notification_DT < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void NotificationsPageListsNewestFirstAndDeletes()
        {
            Launch();
            Func.insNotification(Vars.gDB, "WB_SN", "Erste", "eins", DateTime.Now, "1").Wait();
            Func.insNotification(Vars.gDB, "WB_SN", "Zweite", "zwei", DateTime.Now, "2").Wait();
            // Insert order gives ids 1 and 2.
            Do("nav_notification", () => Scripts("ActivityNotification").Count(s => s.StartsWith("loadNotification(")) == 2);
            List<string> loaded = Scripts("ActivityNotification").Where(s => s.StartsWith("loadNotification(")).ToList();
            Assert.StartsWith("loadNotification(2,'WB_SN','Zweite','zwei',", loaded[0]);
            Assert.StartsWith("loadNotification(1,'WB_SN','Erste','eins',", loaded[1]);

            // The message is del_notification_<id>.
            Do("del_notification_1", () => Func.getNotification(Vars.gDB, 1) == null);
            Assert.NotNull(Func.getNotification(Vars.gDB, 2));
        }

        [Fact]
        public void PushedTextReachesThePageEscaped()
        {
            Launch();
            // Sent directly rather than through Do's "|"-separated string, so the text can hold
            // quotes and a newline.
            FirebaseMessaging.Instance.Send("WB_SN", new Dictionary<string, string> {
                ["msg_topic"] = "WB_SN", ["msg_title"] = "Er sagte \"Feuer\"", ["msg_message"] = "Zeile 1\nund 'Rauch'", ["msg_sent"] = "heute" });
            WaitFor(() => Func.getNotificationMaxId(Vars.gDB) == 1);
            Do("nav_notification", () => Scripts("ActivityNotification").Any(s => s.StartsWith("loadNotification(")));
            // Inside the single-quoted script, a " becomes \", a newline becomes \n and a '
            // becomes \'.
            Assert.StartsWith(@"loadNotification(1,'WB_SN','Er sagte \""Feuer\""','Zeile 1\nund \'Rauch\'',", Scripts("ActivityNotification").Last());
        }

        [Fact]
        public void NotificationSettingsShowStoreAndSubscribe()
        {
            // Subscribed before launch, to show that the new database drops this regional topic.
            FirebaseMessaging.Instance.SubscribeToTopic("WB_SN53");
            Launch();
            Assert.DoesNotContain("WB_SN53", FirebaseMessaging.Instance.Topics); // a new database unsubscribes all regional topics

            Do("nav_options");
            Do("nav_notconfig", () => Scripts("ActivityNotConfig").Any(s => s.StartsWith("setNotificationConfigValues(")));
            Assert.Contains("setNotificationConfigRegions();", Scripts("ActivityNotConfig"));
            // All 31 regions start at level 5: thirty "5," and a final "5".
            Assert.Contains("setNotificationConfigValues(" + string.Concat(Enumerable.Repeat("5,", 30)) + "5);", Scripts("ActivityNotConfig"));

            // updNotificationConfigValue_<region>_<level>. Region 12 is index 11; level 4
            // subscribes "WB_SN" + 12 + 4 = WB_SN124.
            Do("updNotificationConfigValue_12_4", () => FirebaseMessaging.Instance.Topics.Contains("WB_SN124"));
            Assert.Equal(4, Func.getNotConfig(Vars.gDB)[11].level_notification);
            Do("unsubscribe_12_4");
            Assert.DoesNotContain("WB_SN124", FirebaseMessaging.Instance.Topics);
            // Level 0 is stored, and no WB_SN30 topic is left.
            Do("updNotificationConfigValue_3_0", () => Func.getNotConfig(Vars.gDB)[2].level_notification == 0);
            Assert.DoesNotContain("WB_SN30", FirebaseMessaging.Instance.Topics);

            Do("nav_return");
            // The reopened page has its own script list, so exactly one settings call is expected.
            Do("nav_notconfig", () => Scripts("ActivityNotConfig").Count(s => s.StartsWith("setNotificationConfigValues(")) == 1);
            // After these steps the twelfth value reads 65, behind eleven 5s.
            Assert.Contains("setNotificationConfigValues(" + string.Concat(Enumerable.Repeat("5,", 11)) + "65,", Scripts("ActivityNotConfig").Last());
        }

        [Fact]
        public void FirstUseOfMessagingIssuesATokenThatIsLogged()
        {
            Launch();
            // Log lines read "<level>/<tag>: <text>".
            Assert.Contains("D/AppFirebaseIDService: Refreshed token: " + FirebaseMessaging.Instance.Token, Log.Lines);
        }
    }
}
