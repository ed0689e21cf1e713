/*
 * Extension helpers for the file picker: a LayoutInflater lookup on any Context, plus directory,
 * file and visibility tests on FileSystemInfo entries.
 */
using System.IO;
using Android.Content;
using Android.Views;
using Android.Runtime;

namespace GallaLor.Droid
{
	/// <summary>
	/// Helper methods
	/// </summary>
	public static class Helpers
	{
		public static LayoutInflater GetLayoutInflater (this Context context)
		{
			return context.GetSystemService ("layout_inflater").JavaCast<LayoutInflater> ();
		}

		public static bool IsDirectory (this FileSystemInfo fsi)
		{
			// A null or no-longer-existing entry counts as neither a directory nor a file, and
			// IsVisible hides it as well.
			if (fsi == null || !fsi.Exists) {
				return false;
			}

			return (fsi.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory;
		}

		public static bool IsFile (this FileSystemInfo fsi)
		{
			if (fsi == null || !fsi.Exists) {
				return false;
			}

			return !IsDirectory(fsi);
		}

		public static bool IsVisible (this FileSystemInfo fsi)
		{
			if (fsi == null || !fsi.Exists) {
				return false;
			}

			// Hide hidden items
			bool isHidden = (fsi.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden;

			return !isHidden;
		}
	}
}
