/*
 * Key-value storage over the app's default SharedPreferences, resolved as the SimpleStorage
 * dependency service. Each call fetches the preferences using Forms.Context cast to an Activity.
 * Setters write through an editor with Apply, and getters return string.Empty or false when a key
 * is absent.
 */
using System;
using Android.Content;
using Android.Preferences;
using Xamarin.Forms;
using GallaLor.Droid;

[assembly: Dependency(typeof(SimpleStorage_Android))]

namespace GallaLor.Droid
{
	public class SimpleStorage_Android : Java.Lang.Object, SimpleStorage
	{

		public SimpleStorage_Android()
		{
		}

		public void SetString(string key, string value){
			Android.App.Activity activity = (Forms.Context as Android.App.Activity);

			ISharedPreferences prefs =PreferenceManager.GetDefaultSharedPreferences(activity);
			ISharedPreferencesEditor editor = prefs.Edit();
			editor.PutString(key, value);
			// Apply updates the in-memory preferences at once and writes to disk in the
			// background, so a following GetString already sees the value.
			editor.Apply();
		}
		public string GetString(string key){
			Android.App.Activity activity = (Forms.Context as Android.App.Activity);

			ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
			return prefs.GetString(key, string.Empty);
		}
		public void SetBool(string key, bool value){
			Android.App.Activity activity = (Forms.Context as Android.App.Activity);

			ISharedPreferences prefs =
					PreferenceManager.GetDefaultSharedPreferences(activity);
			ISharedPreferencesEditor editor = prefs.Edit();
			editor.PutBoolean(key, value);
			editor.Apply();

		}
		public bool GetBool(string key){
			Android.App.Activity activity = (Forms.Context as Android.App.Activity);

			ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
			return prefs.GetBoolean(key, false);
		}
	}
}
