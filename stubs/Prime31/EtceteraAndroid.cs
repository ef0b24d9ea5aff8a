// Stands in for Prime31's Etcetera plugin for Android: a toast is printed to standard output.
using System;

public static class EtceteraAndroid {
	public static void showToast(string text, bool useShortDuration) {
		Console.WriteLine("[toast] " + text);
	}
}
