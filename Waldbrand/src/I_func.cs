using System;
using System.Threading.Tasks;
using SQLite;

namespace Waldbrand
{
	/// <summary>
	/// Platform services resolved through DependencyService; each platform supplies its own
	/// implementation.
	/// </summary>
	public interface I_func
	{
		//Call JS script callJS.  f.Bsp: CallJS("actualizeMapGef('details');");
		void CallJS (string js);
		//Call JS script callJS.  f.Bsp: CallJSRenderer("ActivityMain", "actualizeMapGef('details');");
		void CallJSRenderer (string activityName, string js);
		//Telefonnummer anrufen
		bool Dial(string number);
		//Write to console
		void WriteCons (string text);
		//Show android-toast message
		void doToast(string text, int duration);

		//Holt in der Device-Specific Implementation die DB Connection
		SQLite.SQLiteConnection GetConnection ();
		/// <summary>
		/// Async counterpart to GetConnection for callers that await database work.
		/// </summary>
		SQLite.SQLiteAsyncConnection getConnectionAsync();

		//Holt in der Device-Specific Implementation den Pfad zu der zu converierenden WTT_FormatsVier-Datei
		String getFormat4LocalFilePath ();

		//Holt die Level-Daten per Service-Aufruf
		Task<string> GetLevelsAsync (string regions, DateTime date);	        

		//Reachability
		bool openReachability();

		//Start Location-Timer
		void startTimerGeo();
        /// <summary>
        /// Periodic loading of level data, started next to startTimerGeo after the first
        /// "complete".
        /// </summary>
        void startTimerLevelLoad();

        /// <summary>
        /// Subscribe and unsubscribe take a region and a level; the "_old" name suggests the level
        /// to remove is the one previously subscribed.
        /// </summary>
        void Subscribe(int region, int level);
        void SubscribeStd();
        void Unsubscribe(int region, int level_old);
        void UnsubscribeAll();

    }
}
