/*
 * ArrayAdapter for a file picker that shows FileSystemInfo entries, one row per entry, built from
 * the file_row_item layout with the entry's name and a folder or file icon. AddDirectoryContents
 * replaces the whole list. GetView reuses recycled rows through a FileListRowViewHolder stored in
 * each row's Tag.
 */
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;

namespace GallaLor.Droid
{
	public class FileListAdapter : ArrayAdapter<FileSystemInfo>
	{
		readonly Context _context;

		public FileListAdapter (Context context, System.Collections.Generic.IList<FileSystemInfo> fsi)
			: base(context, Resource.Layout.file_row_item, Android.Resource.Id.Text1, fsi)
		{
			_context = context;
		}

		public void AddDirectoryContents (System.Collections.Generic.IEnumerable<FileSystemInfo> directoryContents)
		{
			this.Clear ();

			// An empty listing invalidates the data set instead of reporting a change, telling the
			// list it has no data left to show.
			if (directoryContents.Any ()) {
				this.AddAll (directoryContents.ToArray ());
				NotifyDataSetChanged ();
			} else {
				NotifyDataSetInvalidated ();
			}
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			FileSystemInfo fsi = GetItem (position);

			FileListRowViewHolder viewHolder;
			View returnView;

			if (convertView == null) {
				returnView = _context.GetLayoutInflater ().Inflate (Resource.Layout.file_row_item, parent, false);
				viewHolder = new FileListRowViewHolder (returnView.FindViewById<TextView>(Resource.Id.fileName), returnView.FindViewById<ImageView>(Resource.Id.fileImage));
				returnView.Tag = viewHolder;
			} else {
				// Will only come here if there are enough items to create scrolling view
				returnView = convertView;
				// A recycled row already carries its holder in Tag from the first inflation, so no
				// new view lookups are needed.
				viewHolder = (FileListRowViewHolder)returnView.Tag;
			}

			viewHolder.Update(fsi.Name, fsi.IsDirectory () ? Resource.Drawable.folder : Resource.Drawable.file);

			return returnView;
		}
	}
}
