using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Waldbrand
{
    public class ActivityMain : ContentPage
	{
		/// <summary>
		/// Static, so GetHTM(0) runs once per type before any instance exists; the browser
		/// initializer below reads it.
		/// </summary>
		private static UrlInfo urlInfo = Func.GetHTM(0);

		public bool firstStart = true;
		public bool main = true;
		public DateTime lastReturn = DateTime.MinValue;

		public HybridWebView browser = new HybridWebView
		{
			Uri = urlInfo.url,
			isLocal = urlInfo.isLocal,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Color.White
		};

		/////////////////////////////////
		//OnSizeAllocated
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height); //must be called

			// Layout can report zero or negative sizes before the view is measured; padding is
			// only chosen once both sides are positive.
			if (width <= 0 || height <= 0)
				return;

			//Check for landscape and portrait
			if (width < height) 
			{
				Padding = Func.getThicknessMain(true);				
			} else 
			{
				Padding = Func.getThicknessMain(false);				
			}
		}

		/////////////////////////////////
		//OnBackButtonPressed
		protected override bool OnBackButtonPressed()
		{
			if (main)
			{
				if (Device.RuntimePlatform == Device.Android)
				{
					DateTime ret = DateTime.Now.ToLocalTime();
					TimeSpan time = ret - this.lastReturn;

					// Android only: a first back press on the main page shows a toast and swallows
					// the event; a second press within 5000 ms exits. Pressing again after the
					// window just restarts it.
					if (time.TotalMilliseconds > 5000)
					{
						//Toast anzeigen und aktuelle Zeit in der Variable vermerken
						DependencyService.Get<I_func>().doToast("Drücken Sie erneut <RETURN>, um die App zu beenden.", 1);
						// Stores the time of the press that showed the toast, so the 5000 ms
						// window starts from here.
						this.lastReturn = ret;						
						return true;
					}
					else
					{
						//Exit
						return base.OnBackButtonPressed();
					}
				}
				else
				{
					return base.OnBackButtonPressed();
				}				
			}
			else
			{
				// When the web view shows a detail view (main is false), back returns the web view
				// to its main view instead of leaving the page.
				DependencyService.Get<I_func>().CallJS("actualizeMain('main'); invokeCSCode('nav_main');");				
				return true;
			}
		}

		/////////////////////////////////
		//Konstruktor
		public ActivityMain()
		{
			Content = browser;

			////////////////////////////////////
			//Check DB
			Vars.gDB = DependencyService.Get<I_func>().GetConnection();
			// Runs after gDB is assigned, since updateDB receives it; later reads in navigate and
			// actualize use the same connection.
			Func.updateDB(Vars.gDB);			

			////////////////////////////////////
			//Set NavigationBar-Property
			NavigationPage.SetHasNavigationBar(this, false);
			
			//Aufruf aus JS: correspondingResult registrieren
			browser.RegisterAction(data => navigate(data));

			//Check of reachability
			DependencyService.Get<I_func>().openReachability();
		}

		////////////////////////////////
		//
		public void actualize()
		{
			// Nothing is refreshed until the web view has reported "complete" once, because the
			// map and its level data do not exist before that.
			if (firstStart)
				return;

			Func.AppSystem tmpAppSystem = Func.getAppSystemValue(Vars.gDB, "doFancyAgain");
			if (tmpAppSystem != null)
			{
				if (tmpAppSystem.sValue.Equals("yes")) 
				{
					//Old-Geo-Daten setzen
					Func.setOldGeo();

					DateTime now = DateTime.Now.ToLocalTime();

					//String bereitstellen
					Vars.gLevelString = Func.createLevelString(Func.getDBLevels(Vars.gDB));

					Func.fillMainDetail(now);

					Func.showMainFancyAsync(1);
				}
			}		
		}

		////////////////////////////////
		//
		private void navigate(string data)
		{ 
			if (data.Equals("complete"))
			{	
				// "complete" can arrive more than once; the setup below, including the timers,
				// runs only for the first one.
				if (firstStart)
				{
					//Check of reachability
					DependencyService.Get<I_func>().openReachability();

					// Cleared before the setup steps, so a "complete" arriving during them does
					// not repeat the setup.
					firstStart = false;

					////////////////////////////////////
					//Old-Geo-Daten setzen
					Func.setOldGeo();

					DateTime now = DateTime.Now.ToLocalTime();

					//String bereitstellen
					Vars.gLevelString = Func.createLevelString(Func.getDBLevels(Vars.gDB));

					Func.fillMainDetail(now);

					//Geo Daten holen
					Func.getGeo();

					//Timer starten
					DependencyService.Get<I_func>().startTimerGeo();
					DependencyService.Get<I_func>().startTimerLevelLoad();

					//TileLayer neu anzeigen, damit die Gefahrendaten sofort sichtbar sind	
					Func.showMainFancyAsync(1);

					//WebView auf Center-Region-Ort setzen.
					DependencyService.Get<I_func>().CallJS("centerRegion();");
				}
			}
			else if (data.StartsWith("geo"))
			{
				// Not awaited; the bridge callback returns before the geo data is saved.
				this.actualizeWorstcaseGeoAsync(data);												
			}
			else if (data.Equals("map_actualize"))
			{
				// Levels are reloaded unless a stored "levelLastUpdt" makes getKindOfAwaitingDate
				// return true; with no stored value they are always reloaded.
				bool newdates = true;

				Func.AppSystem tmpAppSystem = Func.getAppSystemValue(Vars.gDB, "levelLastUpdt");
				if (tmpAppSystem != null)
				{
					if (Func.getKindOfAwaitingDate(1, false, tmpAppSystem.dValue))
					{
						newdates = false;
					}
				}

				if (newdates)
				{
					//Level-Daten in JS werden geleert
					Func.getLevelAsync(Vars.gDB);
				}
			}
			else if (data.Equals("main_fancy"))
			{
				Func.showMainFancyAsync(1);						
			}
			else if (data.Equals("nav_behaviour"))
			{
				//ActivityBehaviour auf die Page-Stack legen
				Device.BeginInvokeOnMainThread(() =>
				{
					// Each guard stops a second copy of the same page being pushed when the web
					// view sends the message twice.
					if (Func.isNotInNavigationStack("ActivityBehaviour"))
					{
						Navigation.PushAsync(new ActivityBehaviour());
					}
				});
			}
			else if (data.Equals("nav_detail"))
			{
				// Only tracks which view the web view shows; OnBackButtonPressed reads it.
				main = false;
			}
			else if (data.Equals("nav_main"))
			{
				main = true;

				//Bevor die erste Abfrage der Gefahrendaten erfolgt ist, lässt sich der doFancyAgain nicht auf "yes" setzen
				//(weil die Karte ohx noch nicht vorhanden ist).
				Func.AppSystem tmpAppSystem = Func.getAppSystemValue(Vars.gDB, "doFancyAgain");
				if (tmpAppSystem != null)
				{
					if (tmpAppSystem.sValue.Equals("yes")) 
					{
						Func.showMainFancyAsync(1);
					}
				}		
			}
			else if (data.Equals("nav_options"))
			{
				//Options-Seite auf den Page-Stack legen
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityOptions"))
					{
						Navigation.PushAsync(new ActivityOptions());
					}
				});
			}
			else if (data.Equals("nav_worstcase"))
			{
				//ActivityWorstcase auf die Page-Stack ablegen
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityWorstcase"))
					{
						Navigation.PushAsync(new ActivityWorstcase());
					}
				});
			}
			else if (data.Equals("nav_legende"))
			{
				//ActivityLegende auf die Page-Stack ablegen
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityLegende"))
					{
						Navigation.PushAsync(new ActivityLegende());
					}
				});
			}
			else if (data.Equals("nav_notification"))
			{
				//ActivityNotification auf die Page-Stack ablegen
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityNotification"))
					{
						Navigation.PushAsync(new ActivityNotification());
					}
				});
			}
			else if (data.StartsWith("option_favorite_save_"))
			{
				string[] tmp = data.Split('_');
				// With "option_favorite_save_X" the split gives tmp[3] = "X". A favourite
				// containing '_' is cut at its first underscore, and a message with nothing after
				// the prefix gives an empty value.
				Func.updtAppSystemAsync(Vars.gDB, 2, new Func.AppSystem{ key="favorites", sValue = tmp[3] });
			}
			else if (data.StartsWith("poi_"))
			{
				//Lösung Problem ITunes-POI-Problem:
				//Line-Feed und Carriage-Return
				Vars.gPOI = ((data.Equals("poi_")) ? "" : data.Substring(4).Replace("\r\n", "\\r\\n"));
				Func.showWorstCasePOI();
			}
		}	

		/////////////////////////
		//
		public async Task actualizeWorstcaseGeoAsync(string data)
		{
			//Sollen die Geo_Daten dauerhaft in die DB geschrieben werden
			string[] tmp = data.Split('_');
			// Expected layout: geo_long_lat_x_x_x_x_flag. Only with the 8th field equal to "1" is
			// the position stored; the worst-case view is shown either way.
			if (tmp.Length >= 8)
			{
				if (tmp[7].Equals("1"))
				{
					//Geo_Lage speichern, damit diese bei der nächsten Abfrage schon bereitsteht
					await Func.saveGeoAsync(Vars.gDB, tmp[1], tmp[2], tmp[3], tmp[4], tmp[5], tmp[6]);
				}
			}

			Func.showWorstCaseGeo();
		}
	}
}
