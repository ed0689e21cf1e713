using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ListFragment = Android.Support.V4.App.ListFragment;

namespace GallaLor.Droid
{
	/// <summary>
	/// Browses from DefaultInitialDirectory, showing folders and PDFs. Picking a file sends its
	/// bytes through MessagingCenter and closes the activity.
	/// </summary>
	public class FileListFragment : ListFragment
	{
		// The current listing of files.
		FileListAdapter _adapter;

		// The current directory of the current listing; the initial one until a listing succeeds.
		DirectoryInfo _directory = new DirectoryInfo (DefaultInitialDirectory);

		public static readonly string DefaultInitialDirectory = "/mnt/sdcard/";

		/// <summary>
		/// Matched exactly against Extension, so the check is case-sensitive: "report.PDF" is not
		/// listed.
		/// </summary>
		public static readonly string[] ACCEPTED_FILETYPES = new string[]{
			//PDF
			".pdf"
		};

		/// <summary>
		/// On creation, create our adapter.
		/// </summary>
		/// <param name="savedInstanceState">The bundle.</param>
		public override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			_adapter = new FileListAdapter (Activity, new FileSystemInfo[]{ });
			ListAdapter = _adapter;
		}

		public override void OnListItemClick (ListView l, View v, int position, long id)
		{
			FileSystemInfo item = _adapter.GetItem (position);

			if (item.IsFile ()) {
				string file_name = item.Name;
				AlertDialog.Builder alert = new AlertDialog.Builder (Activity);

				alert.SetMessage ("Vuoi allegare il file \"" + file_name + "\"?");
				// The launching intent must carry the arg1 (int) and arg2 (bool) extras. The whole
				// file is read into memory, and mimeType holds the extension, e.g. ".pdf".
				alert.SetPositiveButton ("S\u00cc", (sender, args) => {
					byte[] content = IOUtil.readFile (item.FullName);
                    string mimeType = item.Extension;
					Xamarin.Forms.MessagingCenter.Send<Object, AttachmentFileModel>(this, "FileSelected", new AttachmentFileModel((int)Activity.Intent.Extras.Get("arg1"),(bool)Activity.Intent.Extras.Get("arg2"), content, file_name, mimeType));
					// Send runs subscribers synchronously, so they get the file before the
					// activity finishes.
					Activity.Finish ();
				});
				alert.SetNegativeButton ("NO", (sender, args) => {
				});

				Activity.RunOnUiThread (() => {
					alert.Show ();
				});
			} else {
				RefreshFilesList(item.FullName);
			}

			base.OnListItemClick (l, v, position, id);
		}

		public override void OnResume ()
		{
			base.OnResume ();

			// Each resume restarts at DefaultInitialDirectory, and the folder the user had opened
			// is lost.
			RefreshFilesList(DefaultInitialDirectory);
		}

		/// <summary>
		/// Refresh the list adapter.
		/// </summary>
		public void RefreshFilesList(string directory){
			IList<FileSystemInfo> filesList = new List<FileSystemInfo>();
			DirectoryInfo downloadFolder = new DirectoryInfo(directory);

			// Any exception is reported as missing permission. The previous listing, _directory
			// and the label are then left as they were.
			try {
				// Make sure we only display supported files and ignore hidden files and folders
				foreach (FileSystemInfo item in downloadFolder.GetFileSystemInfos().Where(Helpers.IsVisible)) {
					// Make sure we only display folders and accepted files
					if (item.IsDirectory() || Array.IndexOf(ACCEPTED_FILETYPES, item.Extension) > -1) {
						filesList.Add (item);
					}
				}
			}
			catch (Exception) {
				AlertDialog.Builder alert = new AlertDialog.Builder (Activity);

				alert.SetMessage ("Non si dispone delle autorizzazioni necessarie per accedere al contenuto della cartella \"" + directory + "\".");
				alert.SetPositiveButton ("OK", (sender, args) => {
				});

				Activity.RunOnUiThread (() => {
					alert.Show ();
				});

				return;
			}
			
			// Update the UI
			_directory = downloadFolder;
			_adapter.AddDirectoryContents (filesList);

			// Scroll back to top
			ListView.SmoothScrollToPositionFromTop (0, 0);
			ListView.RefreshDrawableState ();

			// Notify the activity to change the current folder label
			(Activity as FilePickerActivity).ChangeFolderLabel(directory);
		}

		/// <summary>
		/// Go to upper level, if exists.
		/// </summary>
		public void GoToUpperLevel ()
		{
			// Drops the last character, then cuts after the previous '/'. For example,
			// "/mnt/sdcard/" becomes "/mnt/". At "/" the trimmed string has no '/', so nothing
			// happens.
			string directoryFullName = _directory.FullName.Substring(0, _directory.FullName.Length - 1);
			int lastSeparatorPosition = directoryFullName.LastIndexOf ('/');

			if(lastSeparatorPosition > -1){
				RefreshFilesList (directoryFullName.Substring (0, lastSeparatorPosition + 1));
			}
		}
	}
}
