/*
 * Runs an action on the main thread after the given number of milliseconds. A null action makes
 * the callback do nothing.
 */
using Android.OS;
using System;

namespace Library.SelveTor.Shared.Helper
{
	public static class DelayHelper
	{
		public static void Delay(int delayMilliseconds, Action action)
		{
			var handler = new Handler(Looper.MainLooper);
			handler.PostDelayed(() =>
			{
				action?.Invoke();
			}, delayMilliseconds);
		}
	}
}
