/*
 * Tests of Android-only parts: the file picker activity started by its Java name with extras, the
 * file helper extensions and IOUtil.readFile, starting the app from a link, the permission
 * requests, and the restyled SearchBar. The file picker tests create a folder with a random name
 * under FileListFragment.DefaultInitialDirectory. They drive it with tap and answer commands and
 * delete the folder in a finally block. One test also moves the default directory aside and moves
 * it back in its finally block.
 */
using System;
using System.IO;
using System.Linq;
using GallaLor.Droid;
using Xamarin.Forms;
using Xunit;

namespace GallaLor.Tests
{
	public class AndroidOnlyTests
	{
		/// <summary>
		/// Arg1 and Arg2 of the picked file come from these extras. The caller owns the returned
		/// phone and must dispose it.
		/// </summary>
		static Phone PickFile(string folder)
		{
			var phone = new Phone();
			var extras = new Android.OS.Bundle();
			extras.PutInt("arg1", 7);
			extras.PutBoolean("arg2", true);
			phone.Device.StartByName("gallalor.droid.FilePickerActivity", extras);
			if (folder != null)
				phone.Do("tap " + folder);
			return phone;
		}

		[Fact]
		public void FilePickerListsFoldersAndPdfsAndSendsThePickedFile()
		{
			// The random folder name cannot clash with existing folders or with other runs.
			var name = "gallalor-" + Guid.NewGuid().ToString("N");
			var root = Path.Combine(FileListFragment.DefaultInitialDirectory, name);
			Directory.CreateDirectory(Path.Combine(root, "Sub"));
			Directory.CreateDirectory(Path.Combine(root, ".nascosta"));
			var bytes = new byte[] { 37, 80, 68, 70, 0, 200 };
			File.WriteAllBytes(Path.Combine(root, "preventivo.pdf"), bytes);
			File.WriteAllText(Path.Combine(root, "nota.txt"), "x");
			// Neither a .txt file nor an upper-case .PDF extension appears in the list, and
			// neither does the dot-prefixed folder.
			File.WriteAllText(Path.Combine(root, "GRANDE.PDF"), "x");
			AttachmentFileModel picked = null;
			var subscriber = new object();
			MessagingCenter.Subscribe<object, AttachmentFileModel>(subscriber, "FileSelected", (s, file) => picked = file);
			try {
				using (var phone = PickFile(name)) {
					var list = phone.Do("screen");
					// The current folder is shown as a folder header holding its full path, with
					// its entries listed below it.
					Assert.Contains("    (folder)\n    [" + root + "]\n  (folder) [Sub]\n  (file) [preventivo.pdf]\n", list);
					Assert.DoesNotContain("nota.txt", list);
					Assert.DoesNotContain("GRANDE.PDF", list);
					Assert.DoesNotContain(".nascosta", list);

					// Tapping the header of the current folder goes up to its parent.
					Assert.Contains("    [/mnt/sdcard/]\n", phone.Do("tap " + root));
					phone.Do("tap " + name);
					Assert.Contains("AVVISO: Vuoi allegare il file \"preventivo.pdf\"? <SÌ> <NO>", phone.Do("tap preventivo.pdf"));
					// Answering NO leaves picked null, so no FileSelected message was sent.
					phone.Do("answer NO");
					Assert.Null(picked);
					phone.Do("tap preventivo.pdf");
					// Answering yes sends the file and closes the picker, which leaves no activity
					// open.
					Assert.Equal("(nessuna attività aperta)\n", phone.Do("answer SÌ"));
					// MimeType holds the file extension as it stands, and the content is compared
					// byte for byte.
					Assert.Equal((7, true, "preventivo.pdf", ".pdf"), (picked.Arg1, picked.Arg2, picked.FileName, picked.MimeType));
					Assert.Equal(bytes, picked.Content);
				}
			} finally {
				// Unsubscribing in finally keeps a failed assert from leaving the handler
				// registered for later tests.
				MessagingCenter.Unsubscribe<object, AttachmentFileModel>(subscriber, "FileSelected");
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void FilePickerGoesUpToTheRootAndWarnsOnAnUnreadableFolder()
		{
			var name = "gallalor-" + Guid.NewGuid().ToString("N");
			var root = Path.Combine(FileListFragment.DefaultInitialDirectory, name);
			Directory.CreateDirectory(Path.Combine(root, "Sparita"));
			try {
				using (var phone = PickFile(name)) {
					// The folder is deleted after it has been listed, so the tap reaches a folder
					// that no longer exists. The picker warns and keeps the current list.
					Directory.Delete(Path.Combine(root, "Sparita"));
					var refused = phone.Do("tap Sparita");
					Assert.Contains("AVVISO: Non si dispone delle autorizzazioni necessarie per accedere al contenuto della cartella \"" + Path.Combine(root, "Sparita") + "\". <OK>", refused);
					Assert.Contains("[" + root + "]\n  (folder) [Sparita]\n", refused);
					phone.Do("answer OK");

					phone.Do("tap " + root);
					phone.Do("tap /mnt/sdcard/");
					var top = phone.Do("tap /mnt/");
					Assert.StartsWith("    [/]\n", top);
					// Going up from root and tapping / again gives the same screen, so / is the
					// top.
					Assert.Equal(top, phone.Do("tap /"));
				}
			} finally {
				Directory.Delete(root, true);
			}

			var sdcard = FileListFragment.DefaultInitialDirectory.TrimEnd('/');
			// With the default directory moved away, the picker warns as soon as it starts, and
			// after OK a tap shows /mnt/.
			Directory.Move(sdcard, sdcard + "-" + name);
			try {
				using (var phone = PickFile(null)) {
					Assert.Contains("AVVISO: Non si dispone delle autorizzazioni necessarie per accedere al contenuto della cartella \"/mnt/sdcard/\". <OK>", phone.Do("screen"));
					phone.Do("answer OK");
					Assert.StartsWith("    (folder)\n    [/mnt/]\n", phone.Do("tap"));
				}
			} finally {
				Directory.Move(sdcard + "-" + name, sdcard);
			}
		}

		[Fact]
		public void HelpersAndReadFileRules()
		{
			var missing = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
			// The file was never created, so all three helpers give false.
			Assert.False(missing.IsVisible() || missing.IsDirectory() || missing.IsFile());
			Assert.True(new DirectoryInfo(Path.GetTempPath()).IsDirectory());

			// 300 values wrap when cast to byte (256 becomes 0, 299 becomes 43), so the file is
			// longer than one full cycle of byte values.
			var bytes = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
			File.WriteAllBytes(missing.FullName, bytes);
			try {
				Assert.Equal(bytes, IOUtil.readFile(missing.FullName));
				// FileInfo keeps the state it read before the file was written, so Refresh is
				// needed before IsFile can see the file.
				missing.Refresh();
				Assert.True(missing.IsFile());
			} finally {
				missing.Delete();
			}
		}

		[Fact]
		public void LinkStartsTheAppThroughNotificationActivity()
		{
			using (var phone = new Phone()) {
				phone.Device.OpenLink("gallalor://vetrina?id=2");

				Assert.Equal("gallalor://vetrina?id=2", SessionObject.Instance.OpenUrl);
				// The link opens NotificationActivity, which leaves MainActivity above it and
				// stores the link in the session.
				Assert.Equal(new[] { typeof(NotificationActivity), typeof(MainActivity) }, phone.Device.Activities.Select(a => a.GetType()));
				Assert.Contains("[Golf 1.6 TDI — 13.500 €]", phone.Do("screen"));
			}
		}

		[Fact]
		public void PermissionsAreAskedWithoutThemExceptOnTheEmulator()
		{
			using (var phone = Phone.Started()) {
				var main = (MainActivity)phone.Device.Top;
				phone.Device.Serial = "0123456789abcdef";
				// With this serial askPermission returns true and makes no request.
				Assert.True(main.askPermission());
				Assert.Empty(phone.Device.PermissionRequests);

				phone.Device.Serial = "R58M12ABCDE";
				Assert.False(main.askPermission());
				// With another serial it returns false and makes a single request with code 3.
				Assert.Equal(3, phone.Device.PermissionRequests.Single().RequestCode);
				main.permissionWrite();
				Assert.Equal(new[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.GetAccounts },
					phone.Device.PermissionRequests.Last().Permissions);
				// permissionWrite asks for read storage, write storage and accounts with code 2.
				Assert.Equal(2, phone.Device.PermissionRequests.Last().RequestCode);

				phone.Device.GrantedPermissions.Add(Android.Manifest.Permission.ReadExternalStorage);
				Assert.True(main.askPermission());
				main.permissionWrite();
				phone.Device.GrantedPermissions.Clear();
				phone.Device.SdkInt = 22;
				Assert.True(main.askPermission());
				// Once read storage is granted, or when SdkInt is 22 with nothing granted,
				// askPermission returns true and no further request is made, so the count stays at
				// 2.
				Assert.Equal(2, phone.Device.PermissionRequests.Count);
			}
		}

		[Fact]
		public void SearchBarOnScreenIsRestyled()
		{
			using (var phone = Phone.Started()) {
				var search = new SearchBar { Placeholder = "cerca" };
				// The page is pushed through Device.Run onto the navigation page shown as the root
				// page's Detail.
				phone.Device.Run(() => ((NavigationPage)((RootPage)Application.Current.MainPage).Detail).PushAsync(new ContentPage { Content = search }));

				var view = (Android.Widget.SearchView)phone.Device.RendererOf(search).NativeControl;
				Assert.False(view.IconifiedByDefault);
				Assert.Equal(Resource.Drawable.search_bar_background, view.Background.Id);
				var text = (Android.Widget.TextView)view.FindViewById(16909226);
				Assert.Equal((Android.Graphics.Color.Black, Android.Graphics.Color.Gray, 16f, Android.Views.TextAlignment.Center), (text.TextColor.Value, text.HintTextColor.Value, text.TextSize, text.TextAlignment));
				Assert.Equal(Android.Views.ViewGroup.LayoutParams.MatchParent, text.LayoutParameters.Height);
				// The single ImageView in the search view has width 0.
				Assert.Equal(0, view.Children.OfType<Android.Widget.ImageView>().Single().LayoutParameters.Width);
			}
		}
	}
}
