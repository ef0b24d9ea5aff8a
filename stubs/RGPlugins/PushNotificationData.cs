// Stands in for the maker's push plugin's notification payload: the developer data JSON text.
namespace RGPlugins.PushNotification {
	public class PushNotificationData {
		public string DataForDeveloper { get; private set; }

		public PushNotificationData(string dataForDeveloper) {
			DataForDeveloper = dataForDeveloper;
		}
	}
}
