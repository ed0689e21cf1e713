/*
 * Hosts the file picker screen from the file_list layout: a header row showing the current folder
 * with an up arrow, above the file list fragment. Clicking the header row calls GoToUpperLevel on
 * the fragment. After each successful listing, the fragment calls ChangeFolderLabel so the header
 * shows the new path.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using FragmentActivity = Android.Support.V4.App.FragmentActivity;
using Fragment = Android.Support.V4.App.Fragment;

namespace GallaLor.Droid
{
	[Activity(Name = "gallalor.droid.FilePickerActivity")]
	public class FilePickerActivity : FragmentActivity
	{
		LinearLayout UpperLevel;

		ImageView UpperLevelIcon;

		TextView UpperLevelText;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// UI
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView (Resource.Layout.file_list);
			UpperLevel = FindViewById<LinearLayout> (Resource.Id.upperLevelButton);
			UpperLevelIcon = FindViewById<ImageView> (Resource.Id.upperLevelIcon);
			UpperLevelText = FindViewById<TextView> (Resource.Id.upperLevelText);

			// Events
			Fragment fragment = SupportFragmentManager.Fragments[SupportFragmentManager.Fragments.Count - 1];
			// The last fragment registered after SetContentView is treated as the file list, and
			// the listener casts it to FileListFragment, so that fragment must be of that type.
			UpperLevel.SetOnClickListener (new UpperLevelOnClickListener (fragment));
		}

		/**
		 * Changes the text of the current folder label
		 * @param s The new text
		 */
		public void ChangeFolderLabel(string s){
			// Set label text
			UpperLevelText.Text = s;

			// A path shorter than two characters, such as the root "/", has no parent to go to, so
			// the arrow is hidden.
			if (s.Length < 2) {
				// Hide upper level arrow
				UpperLevelIcon.Visibility = ViewStates.Gone;
			} else {
				// Show upper level arrow (if now hidden)
				if (UpperLevelIcon.Visibility == ViewStates.Gone) {
					UpperLevelIcon.Visibility = ViewStates.Visible;
				}
			}
		}

		/// <summary>
		/// The Java.Lang.Object base lets Android call this C# class as a native click listener.
		/// </summary>
		private class UpperLevelOnClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private FileListFragment fragment;

			public UpperLevelOnClickListener(Fragment fragment)
			{
				this.fragment = (FileListFragment)fragment;
			}

			public void OnClick(View v) {
				fragment.GoToUpperLevel ();
			}
		}
	}
}
