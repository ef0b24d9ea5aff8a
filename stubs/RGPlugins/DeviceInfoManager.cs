// Stands in for the maker's device info plugin: the Android API level is the settings' "deviceApiLevel".
namespace RGPlugins {
	public static class DeviceInfoManager {
		public static int GetDeviceAPILevel() {
			return (int)ServiceSettings.Get("deviceApiLevel");
		}
	}
}
