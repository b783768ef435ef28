using System.Configuration;

namespace SELMELIN.POCOs.PushNotification
{
    /// <summary>
    /// Reads the settings from the app config on every access, so a missing key gives null.
    /// </summary>
    public class ApplicationSettingVariables
    {
		        // Key used to authenticate the firebase application with FCM
        public static string FirebaseServerKey { get { return ConfigurationSettings.AppSettings["FirebaseServerKey"]; } }
        // This is the sender id that will be presented to the end user
        public static string FirebaseSenderId { get { return ConfigurationSettings.AppSettings["FirebaseSenderId"]; } }
	}
}
