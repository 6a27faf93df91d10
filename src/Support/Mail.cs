/*
 * Opens the device mail app with a prefilled support message, either a rating or a problem report,
 * after first checking for a network connection. A Mail instance must be constructed before either
 * static entry point runs, because its constructor fills the static popup and config that both of
 * them read. Each entry point picks the platform's support address and builds a body from the
 * device id, build version and device model, followed by a localized prompt. It then passes the
 * address, subject and body to Send, which encodes them into a mailto link.
 */
using UnityEngine;
using ValviNia.UI.Windows;

namespace ValviNia.Support
{
    public class Mail
    {
		private static Popup _popup;
        private static Config.Config _config;
		
        /// <summary>
        /// Stores its arguments in static fields, so the most recently constructed instance
        /// supplies the popup and config for every later static call.
        /// </summary>
        public Mail (Popup popup, Config.Config config)
        {
            _config = config;
            _popup  = popup;
		}

		public static void CreateRate ()
		{
			// With no connection it only shows the localized no-connection popup and sends
			// nothing.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{ 
				// In case we don't have internet
				_popup.SetText(Languages.Localization.GetText (Languages.LocalizationItem.MessageNoConnection)).Show();
			
				return;
			}

			// The editor counts as Android, so testing in the editor picks the Android support
			// address.
			bool isAndroid = Application.isEditor || (Application.platform == RuntimePlatform.Android);
			string email = isAndroid ? "android.support@mail.example" : "apple.support@mail.example";
			if (string.IsNullOrEmpty(email))
			{
				Debug.LogError("support email on exitst for this platform!");
				return;
			}

			string id = Application.platform == RuntimePlatform.Android ? DeviceInfo.AndroidId : SystemInfo.deviceUniqueIdentifier;
			// Joins bundle version and bundle version code with a dash, for example 1.2 and 15
			// give 1.2-15.
			string version = string.Format ("{0}-{1}", _config.BundleVersion, _config.BundleVersionCode);

			string body = string.Format("Id: {0}\nVersion: {1}\nDevice: {2}\n", id, version, SystemInfo.deviceModel );
			body += "\n" + Languages.Localization.GetText(Languages.LocalizationItem.EmailRate) + ": ";

			Send (email,
				Languages.Localization.GetText (Languages.LocalizationItem.EmailRateHeader),
				body);
		}
		
		/// <summary>
		/// Follows the same steps as CreateRate; only the prompt appended to the body and the
		/// subject differ.
		/// </summary>
		public static void CreateReport ()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{ 
				// In case we don't have internet
				_popup.SetText(Languages.Localization.GetText (Languages.LocalizationItem.MessageNoConnection)).Show();
			
				return;
			}

			bool isAndroid = Application.isEditor || (Application.platform == RuntimePlatform.Android);
			string email = isAndroid ? "android.support@mail.example" : "apple.support@mail.example";
			if (string.IsNullOrEmpty(email))
			{
				Debug.LogError("support email on exitst for this platform!");
				return;
			}

			string id = Application.platform == RuntimePlatform.Android ? DeviceInfo.AndroidId : SystemInfo.deviceUniqueIdentifier;
            string version = string.Format ("{0}-{1}", _config.BundleVersion, _config.BundleVersionCode);

			string body = string.Format("Id: {0}\nVersion: {1}\nDevice: {2}\n", id, version, SystemInfo.deviceModel );
			body += "\n" + Languages.Localization.GetText(Languages.LocalizationItem.EmailReport) + ": ";

			Send (email,
				Languages.Localization.GetText (Languages.LocalizationItem.EmailReportHeader),
				body);
		}

		private static void Send (string email, string subject, string body)
		{
			// Encoding all needed values
			subject = WWW.EscapeURL(subject).Replace("+","%20");
			body 	= WWW.EscapeURL(body).Replace("+","%20");
			
			// trying to open email app for user
			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);			
		}
	}
}
