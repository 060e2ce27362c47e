/*
 * Holds one shared copy of general configuration flags and a competition URL, filled from a
 * LorviTraGeneralSettings object by Init. Instance creates that object on its first read and
 * returns it afterwards. A call to Init with null settings keeps the previous values and raises no
 * event. Otherwise the values are copied, and ConfigSettingsUpdated fires only when the caller
 * marks the call as an update.
 */
using System;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Shared.LorviTra
{
    public class LorviTraGeneralSettingsManager
	{
		private static LorviTraGeneralSettingsManager _instance;
		/// <summary>
		/// Subscribers are invoked synchronously inside Init, after all five values have been
		/// copied, so handlers already see the new settings.
		/// </summary>
		public EventHandler ConfigSettingsUpdated;

		public bool ShowDeliveryPreferencesMenuOption { get; set; }
		public bool EnableCancelCollectionCharge { get; set; }	
		public bool ShowProofOfPostageOptionOnHomeScreen { get; set; }

		public bool ShowDeliveryPreferencesAccessibility { get; set; }

		public string RmHostedAppConfigCompetitionUrl { get; set; }

		public void Init(LorviTraGeneralSettings lorviTraGeneralSettings, bool isConfigSettingsUpdate)
		{
			if (lorviTraGeneralSettings != null)
			{
				ShowDeliveryPreferencesMenuOption = lorviTraGeneralSettings.ShowDeliveryPreferencesMenuOption;
				EnableCancelCollectionCharge = lorviTraGeneralSettings.EnableCancelCollectionCharge;
				ShowDeliveryPreferencesAccessibility = lorviTraGeneralSettings.ShowDeliveryPreferencesAccessibility;
				ShowProofOfPostageOptionOnHomeScreen = lorviTraGeneralSettings.ShowProofOfPostageOptionOnHomeScreen;
				RmHostedAppConfigCompetitionUrl = lorviTraGeneralSettings.RmHostedAppConfigCompetitionUrl;

				// Passing false fills the values without notifying subscribers.
				if (isConfigSettingsUpdate)
                {
					ConfigSettingsUpdated?.Invoke(this, new EventArgs());
				}
			} 
		}

		/// <summary>
		/// The first read creates the object, and every later read returns that same object.
		/// </summary>
		public static LorviTraGeneralSettingsManager Instance
        {
			get
            {
				if (_instance == null)
					_instance = new LorviTraGeneralSettingsManager();

				return _instance;
            }
        }
	}
}
