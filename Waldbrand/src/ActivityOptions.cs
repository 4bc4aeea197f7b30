/*
 * Hosts the options page in a HybridWebView and handles each string the page sends back through
 * the registered action in navigate. On "complete" it reads stored settings from the AppSystem
 * data in Vars.gDB and pushes them, along with the app version, into the page as JS calls. Option
 * messages save the new value through Func.updtAppSystemAsync, and some also forward it to the
 * main page's web view through CallJSRenderer. Navigation messages push further pages on the UI
 * thread. Each push is skipped when Func.isNotInNavigationStack reports the page is already on the
 * stack. "nav_return" pops this page and refreshes the main page.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
	public class ActivityOptions : ContentPage
	{
		/// <summary>
		/// Static initializers run before instance field initializers, so urlInfo is set when
		/// browser reads its url and isLocal.
		/// </summary>
		private static UrlInfo urlInfo = Func.GetHTM(1);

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

			if (width <= 0 || height <= 0)
				return;

			//Check for landscape and portrait
			if (width < height) 
			{
				// Width below height counts as portrait: 400 by 800 passes true, and 800 by 400
				// passes false.
				Padding = Func.getThicknessMain(true);				
			} else 
			{
				Padding = Func.getThicknessMain(false);				
			}
		}

		/////////////////////////////////
		//Konstruktor
		public ActivityOptions()
		{			
			////////////////////////////////////
			//Set NavigationBar-Property
			NavigationPage.SetHasNavigationBar(this, false);

			//Aufruf aus JS: correspondingResult registrieren
			browser.RegisterAction(data => navigate(data));

			//Fill content...
			Content = browser;
		}

		private void navigate(string data) 
		{ 
			// Fills the page's controls from stored values, or from defaults when nothing is
			// stored yet.
			if (data.Equals("complete"))
			{
				///////////////////////////////////////////////////////////////////////////
				//Version 1.0
				//Views setzen
				//Button nicht gedrückt
				DependencyService.Get<I_func>().CallJS("setOptionAppVersion('" + Vars.gVersion + "');");

				///////////////////////////////////////////////////////////////////////////
				//Version 1.0
				//Calendar-Days
				Func.AppSystem storedCalendarDays = Func.getAppSystemValue(Vars.gDB, "calenderDays");
				// The condition groups as (null || "7") ? "7" : "4". A missing entry or "7" gives
				// "7", and any other stored value, such as "4" or "5", gives "4".
				string calendarDay = ((storedCalendarDays == null) || (storedCalendarDays.sValue.Equals("7")) ? "7" : "4");			

				///////////////////////////////////////////////////////////////////////////
				//Version 1.0
				//Scroll-Radius (Einstellung, um welchen Bereich von der Position anzustossen) für Werstfall
				Func.AppSystem storedPoiRadius = Func.getAppSystemValue(Vars.gDB, "POI_radius");			
				// The radius goes into the JS call without quotes, so it reaches the page as a
				// number literal.
				string poiRadius = ((storedPoiRadius == null) ? Vars.gPOIRadiusStandard : storedPoiRadius.sValue);			            

				///////////////////////////////////////////////////////////////////////////
				//Version 1.0
				//Favoriten
				Func.AppSystem storedFavorites = Func.getAppSystemValue(Vars.gDB, "favorites");
				// The favorite text is placed inside single quotes in the JS call, and an empty
				// string is used when none is stored.
				string favText = ((storedFavorites == null) ? "" : storedFavorites.sValue);

				//Call force
				DependencyService.Get<I_func>().CallJS("setOptionDays(" + calendarDay + "); " +
													   "setOptionPOIRadius(" + poiRadius + "); " +
													   "setOptionFavorites('" + favText + "')");
			}
			else if (data.StartsWith("geo"))
			{
				//Benutzer Position in Var abfüllen
				string[] tmp = data.Split('_');	//geo, Longitude, Latitude, SPKZ, LandKZ, KreisKZ, GemKZ
				// Messages with fewer than seven underscore-separated parts are ignored and
				// nothing is saved.
				if (tmp.Length >= 7)
				{
					//Save Lage
					Func.saveGeoAsync(Vars.gDB, tmp[1], tmp[2], tmp[3], tmp[4], tmp[5], tmp[6]);
				}
			}
			else if (data.Equals("nav_return"))
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					// Awaiting the pop means the UWP RemovePage and the main page refresh run only
					// after this page has left the stack.
					await Navigation.PopAsync();

					//Bei MS UWP hebt die die Letztzen zwei Pages hoch, um dies wieder aufzuheben muss die option-Seite von Hand entfernt werden
					if (Device.RuntimePlatform == "UWP")
					{
						Navigation.RemovePage(this);
					}

					//Infos für Main-Page aktualisieren
					Func.actualizePage();
				});
			}
			else if (data.Equals("nav_behaviour"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityBehaviour"))
					{
						Navigation.PushAsync(new ActivityBehaviour());
					}
				});	
			}
			else if (data.Equals("nav_worstcase"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityWorstcase"))
					{
						Navigation.PushAsync(new ActivityWorstcase());
					}
				});					
			}
			else if (data.Equals("nav_agb"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityAgb"))
					{
						Navigation.PushAsync(new ActivityAgb());
					}
				});
			}
			else if (data.Equals("nav_impressum"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityImpressum"))
					{
						Navigation.PushAsync(new ActivityImpressum());
					}
				});
			}
			else if (data.Equals("nav_legende"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityLegende"))
					{
						Navigation.PushAsync(new ActivityLegende());
					}
				});
			}
			else if (data.Equals("nav_license"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityLicense"))
					{
						Navigation.PushAsync(new ActivityLicense());
					}
				});
			}
			else if (data.StartsWith("option_days_"))
			{				
				// Only the exact text "option_days_4" stores "4". "option_days_7" or any other
				// suffix stores "7".
				Func.updtAppSystemAsync(Vars.gDB, 2, new Func.AppSystem{ key="calenderDays", sValue = (data.Equals("option_days_4") ? "4" : "7") });

				if (data.Equals("option_days_4"))
				{
					// Updates the main page's web view directly so its calendar shows the new day
					// count without a reload.
					DependencyService.Get<I_func>().CallJSRenderer("ActivityMain", "setCalDays(4); actualizeMainDetail();");
				}
				else
				{
					DependencyService.Get<I_func>().CallJSRenderer("ActivityMain", "setCalDays(7); actualizeMainDetail();");
				}
			}
			else if (data.StartsWith("option_favorite_save_"))
			{
				// "option_favorite_save_Berlin" splits into option, favorite, save, Berlin, so
				// tmp[3] is "Berlin". Only the text up to a further underscore is kept.
				string[] tmp = data.Split('_');
				Func.updtAppSystemAsync(Vars.gDB, 2, new Func.AppSystem{ key="favorites", sValue = tmp[3] });
                DependencyService.Get<I_func>().CallJSRenderer("ActivityMain", "fillAFavorite('" + tmp[3] + "'); actualizeMainDetail();");
			}
			else if (data.StartsWith("option_poi_radius_"))
			{
				// "option_poi_radius_500" gives tmp[3] = "500". A message without a fourth part
				// stores nothing.
				string[] tmp = data.Split('_');
				if (tmp.Length >= 4)
				{
					//Metersangabe
					Func.updtAppSystemAsync(Vars.gDB, 2, new Func.AppSystem{ key="POI_radius", sValue = tmp[3] });
				}
			}
			else if (data.Equals("nav_location"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityLocation"))
					{
						// The new page receives the longitude and latitude currently held in Vars.
						Navigation.PushAsync(new ActivityLocation(new string[] { Vars.gLocLong, Vars.gLocLat }));
					}
				});
			}		

			// These checks stand apart from the chain above, but their strings match none of the
			// earlier branches, so one message still triggers at most one action.
			if (data.Equals("nav_notification"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityNotification"))
					{
						Navigation.PushAsync(new ActivityNotification());
					}					
				});		
			}

			if (data.Equals("nav_notconfig"))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (Func.isNotInNavigationStack("ActivityNotConfig"))
					{
						Navigation.PushAsync(new ActivityNotConfig());
					}
				});
			}
		}
	}
}
