/*
 * Holds a file row's name and icon views. Deriving from Java.Lang.Object lets it be stored in a
 * view's Tag, and Update refills both views.
 */
using Android.Widget;
using Java.Lang;

namespace GallaLor.Droid
{
	public class FileListRowViewHolder : Object
	{
		public FileListRowViewHolder (TextView textView, ImageView imageView)
		{
			TextView = textView;
			ImageView = imageView;
		}

		public ImageView ImageView { get; private set; }

		public TextView TextView { get; private set; }

		public void Update (string fileName, int fileImageResourceId)
		{
			TextView.Text = fileName;
			ImageView.SetImageResource (fileImageResourceId);
		}
	}
}
