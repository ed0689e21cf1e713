// Stand-in for the Android device that runs the app: it starts activities from their [Activity] and [IntentFilter]
// attributes, inflates layouts from the app's XML by Resource id, keeps shared preferences in a file, reads the
// manifest, runs the main thread's queue, shows Forms pages (appearing, renderers, alerts, web views) and prints
// the screen, taking the commands a user would give.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace AndroidHost
{
	public partial class HostDevice
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		public static readonly Dictionary<string, int> FrameworkIds = new Dictionary<string, int> {
			["android:id/search_plate"] = 16909224,
			["android:id/search_src_text"] = 16909226,
			["android:id/search_mag_icon"] = 16909219
		};

		public static HostDevice Current { get; private set; }

		readonly Assembly app;
		readonly string appDir;
		readonly Type resourceType;
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly MainThreadContext context;
		readonly HashSet<Page> appeared = new HashSet<Page>();
		readonly Dictionary<VisualElement, IVisualElementRenderer> renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
		readonly Dictionary<object, string> loadedPages = new Dictionary<object, string>();
		readonly List<AlertArguments> alerts = new List<AlertArguments>();
		Thread mainThread;
		int pendingTimers;

		public HostDevice(Assembly app, string dataDir)
		{
			Current?.Close();
			Current = this;
			this.app = app;
			appDir = Path.GetDirectoryName(app.Location);
			resourceType = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
			context = new MainThreadContext(this);
			var manifest = XDocument.Load(Path.Combine(appDir, "AndroidManifest.xml")).Root;
			PackageName = (string)manifest.Attribute("package");
			VersionName = (string)manifest.Attribute(AndroidNs + "versionName");
			VersionCode = (int)manifest.Attribute(AndroidNs + "versionCode");
			// Kept in a JSON file, whereas Android writes shared preferences as XML.
			Preferences = new FilePreferences(Path.Combine(dataDir, "shared_prefs", PackageName + "_preferences.json"));
			HttpWatcher.Start();
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
		}

		// The device's facts.
		public string PackageName { get; }
		public string VersionName { get; }
		public int VersionCode { get; }
		public string AndroidId { get; set; } = "9774d56d682e549c";
		public string Serial { get; set; } = "R58M41ABCDE";
		public string Model { get; set; } = "Pixel 5";
		public string Manufacturer { get; set; } = "Google";
		public int SdkInt { get; set; } = 23;
		public string Release { get; set; } = "6.0";
		public DisplayMetrics Metrics { get; } = new DisplayMetrics { Density = 3, WidthPixels = 1080, HeightPixels = 1920 };
		public ISharedPreferences Preferences { get; }

		// What the app asked of the device.
		public HashSet<string> GrantedPermissions { get; } = new HashSet<string>();
		public List<(string[] Permissions, int RequestCode)> PermissionRequests { get; } = new List<(string[], int)>();
		public List<string> Dialled { get; } = new List<string>();
		public List<Uri> OpenedUris { get; } = new List<Uri>();
		public List<AlertDialog> Dialogs { get; } = new List<AlertDialog>();
		public List<Activity> Activities { get; } = new List<Activity>();
		public List<Exception> Errors { get; } = new List<Exception>();
		public VisualElement Focused { get; private set; }
		public bool TickerRunning { get; set; }
		public bool IsMainThread => Thread.CurrentThread == mainThread;

		public Activity Top => Activities.LastOrDefault();

		public IVisualElementRenderer RendererOf(VisualElement element) => renderers.TryGetValue(element, out var r) ? r : null;

		// Activities.

		/// <summary>Starts the launcher activity, as tapping the app's icon does.</summary>
		public void Launch() => Run(() => StartActivity(new Intent(Intent.ActionMain) { Component = ActivityTypes().First(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher) }));

		/// <summary>Opens a link, as a browser does: a VIEW intent that the activity with that data scheme takes.</summary>
		public void OpenLink(string uri) => Run(() => StartActivity(new Intent(Intent.ActionView) { DataString = uri }));

		/// <summary>Starts the activity registered under a Java name, with extras.</summary>
		public void StartByName(string javaName, Android.OS.Bundle extras) =>
			Run(() => StartActivity(new Intent((string)null) { Component = ActivityTypes().First(t => t.GetCustomAttribute<ActivityAttribute>().Name == javaName), Extras = extras }));

		IEnumerable<Type> ActivityTypes() => app.GetTypes().Where(t => t.GetCustomAttribute<ActivityAttribute>() != null);

		internal void StartActivity(Intent intent)
		{
			// Implicit intents match only on action and data scheme. Categories are not checked,
			// as Android checks them.
			var type = intent.Component ?? ActivityTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
				f.Actions.Contains(intent.Action) && intent.DataString != null && intent.DataString.StartsWith(f.DataScheme + ":")));
			if (type == null)
				throw new InvalidOperationException("ActivityNotFoundException: " + intent.Action + " " + intent.DataString);
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			Activities.Add(activity);
			// The new activity is created and resumed inside this call, before the caller's next
			// line runs. Android starts it only after the calling method returns.
			activity.Create();
			if (!activity.IsFinishing)
				activity.Resume();
		}

		internal void Finish(Activity activity) => Activities.Remove(activity);

		internal void Quit() => Activities.Clear();

		/// <summary>Switches the device off: the pages shown disappear and the activities end.</summary>
		public void Close()
		{
			Run(() => {
				foreach (var page in appeared.Reverse())
					page.SendDisappearing();
				appeared.Clear();
				Activities.Clear();
			});
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
		}

		// Resources and layouts.

		public int ResourceId(string kind, string name) => (int)resourceType.GetNestedType(char.ToUpper(kind[0]) + kind.Substring(1)).GetField(name).GetValue(null);

		public string ResourceName(string kind, int id) => resourceType.GetNestedType(char.ToUpper(kind[0]) + kind.Substring(1))?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

		internal AView Inflate(Context owner, int layoutId, AViewGroup root)
		{
			var name = ResourceName("layout", layoutId) ?? throw new InvalidOperationException("Resources$NotFoundException: " + layoutId);
			var view = Inflate(owner, XDocument.Load(Path.Combine(appDir, "Resources", "layout", name + ".xml")).Root, root);
			root?.AddView(view);
			return view;
		}

		/// <summary>
		/// Only fragment, TextView, ImageView and LinearLayout get their own classes, and only id,
		/// text, src and visibility are read. Android inflates every view class with all its
		/// attributes.
		/// </summary>
		AView Inflate(Context owner, XElement element, AViewGroup parent)
		{
			AView view;
			switch (element.Name.LocalName) {
			case "fragment":
				var fragment = (Android.Support.V4.App.Fragment)Activator.CreateInstance(app.GetType((string)element.Attribute(AndroidNs + "name"), true));
				view = Android.Support.V4.App.Fragment.Attach(fragment, (FragmentActivity)owner, parent);
				break;
			case "TextView":
				view = new TextView(owner) { Text = (string)element.Attribute(AndroidNs + "text") };
				break;
			case "ImageView":
				var image = new ImageView(owner);
				var src = (string)element.Attribute(AndroidNs + "src");
				if (src != null)
					image.SetImageResource(ResourceId("drawable", src.Substring(src.IndexOf('/') + 1)));
				view = image;
				break;
			case "LinearLayout":
				view = new LinearLayout(owner);
				break;
			default:
				view = element.HasElements ? new AViewGroup(owner) : new AView(owner);
				break;
			}
			var id = (string)element.Attribute(AndroidNs + "id");
			if (id != null)
				view.Id = id == "@android:id/text1" ? Android.Resource.Id.Text1 : ResourceId("id", id.Substring(id.IndexOf('/') + 1));
			if ((string)element.Attribute(AndroidNs + "visibility") == "gone")
				view.Visibility = Android.Views.ViewStates.Gone;
			foreach (var child in element.Elements())
				((AViewGroup)view).AddView(Inflate(owner, child, (AViewGroup)view));
			return view;
		}

		// The main thread.

		public void Post(Action action) => queue.Add(action);

		internal void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Interlocked.Increment(ref pendingTimers);
			Timer timer = null;
			timer = new Timer(_ => Post(() => {
				if (!callback()) {
					timer.Dispose();
					Interlocked.Decrement(ref pendingTimers);
				}
			}), null, interval, interval);
		}

		/// <summary>Runs an action on the main thread, then everything it set going, until the app is idle.</summary>
		public void Run(Action action)
		{
			var outer = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			mainThread = Thread.CurrentThread;
			HttpWatcher.Forget();
			try {
				RunUntilIdle(action);
			} finally {
				SynchronizationContext.SetSynchronizationContext(outer);
			}
		}

		void RunUntilIdle(Action action)
		{
			Execute(action);
			var deadline = Stopwatch.StartNew();
			// Android's looper runs until the app quits; this queue runs only until nothing is
			// pending or 40 seconds pass.
			while (deadline.Elapsed < TimeSpan.FromSeconds(40)) {
				while (queue.TryTake(out var next))
					Execute(next);
				Execute(() => Render());
				if (queue.Count > 0)
					continue;
				var busy = HttpWatcher.Busy || TickerRunning || pendingTimers > 0;
				if (queue.TryTake(out var late, busy ? 20 : 60))
					Execute(late);
				else if (!busy)
					break;
			}
		}

		void Execute(Action action)
		{
			try {
				action();
			} catch (Exception ex) {
				Errors.Add(ex);
			}
		}

		internal void SetFocus(VisualElement element, bool focus)
		{
			if (focus && Focused != null && Focused != element)
				Focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
			element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focus);
			Focused = focus ? element : (Focused == element ? null : Focused);
		}

		// Forms pages.

		void SyncAppearing(Page main)
		{
			var shown = new List<Page>();
			void Add(Page page)
			{
				if (page == null)
					return;
				shown.Add(page);
				if (page is FlyoutPage flyout) {
					Add(flyout.Flyout);
					Add(flyout.Detail);
				} else if (page is NavigationPage navigation) {
					Add(navigation.CurrentPage);
				}
			}
			Add(main);
			foreach (var gone in appeared.Where(p => !shown.Contains(p)).ToList()) {
				appeared.Remove(gone);
				gone.SendDisappearing();
			}
			foreach (var page in shown.Where(p => appeared.Add(p))) {
				// Pages with a platform show their alerts at once instead of keeping them pending.
				page.IsPlatformEnabled = true;
				page.SendAppearing();
			}
		}

		void EnsureRenderer(VisualElement element)
		{
			if (renderers.ContainsKey(element))
				return;
			var type = Registrar.Registered.GetHandlerType(element.GetType());
			if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) {
				renderers[element] = null;
				return;
			}
			var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
			renderers[element] = renderer;
			renderer.SetElement(element);
		}

		/// <summary>Loads a web view's address once: an asset of the app or an HTTP page.</summary>
		string LoadPage(object webView, string url, Action<bool> loaded)
		{
			// A page is reduced to its title and tag-free text, and the first result is kept for
			// each web view. So a later address given to the same view shows the first page again,
			// whereas Android's WebView renders the HTML and loads each new address.
			if (loadedPages.TryGetValue(webView, out var text))
				return text;
			bool ok = true;
			try {
				var html = url.StartsWith("file:///android_asset/")
					? File.ReadAllText(Path.Combine(appDir, "Assets", url.Substring("file:///android_asset/".Length)))
					: HttpWatcher.Unwatched(() => new HttpClient().GetStringAsync(url)).GetAwaiter().GetResult();
				var title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.Singleline).Groups[1].Value;
				var body = Regex.Replace(Regex.Replace(html, "<title>.*?</title>", string.Empty, RegexOptions.Singleline), "<[^>]+>", " ");
				text = "«" + title + "» " + Regex.Replace(body, "\\s+", " ").Trim();
			} catch (Exception ex) {
				ok = false;
				text = "pagina non caricata: " + ex.Message;
			}
			loadedPages[webView] = text;
			loaded(ok);
			return text;
		}

		// Commands.

		/// <summary>Runs one typed command (tap, type, next, answer, menu, back, screen) and returns the screen after it.</summary>
		public string Command(string line)
		{
			var parts = line.Trim().Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
			switch (parts[0]) {
			case "tap":
				Run(() => Tap(arg));
				break;
			case "type":
				var typed = arg.Split(' ', 2);
				Run(() => Entry(typed[0]).Text = typed.Length > 1 ? typed[1] : string.Empty);
				break;
			case "next":
				Run(() => ((EditText)RendererOf(Entry(arg)).NativeControl).OnEditorAction());
				break;
			case "answer":
				Run(() => Answer(arg));
				break;
			case "menu":
				Run(() => ((FlyoutPage)FormsApp.MainPage).IsPresented = true);
				break;
			case "back":
				Run(Back);
				break;
			case "screen":
			case "":
				break;
			default:
				return "comandi: tap <testo>, type <n> <testo>, next <n>, answer <pulsante>, menu, back, screen, quit\n" + Screen();
			}
			return Screen();
		}

		Application FormsApp => (Top as FormsApplicationActivity)?.FormsApplication;

		Entry Entry(string number) => Render().Entries[int.Parse(number) - 1];

		void Tap(string text)
		{
			var targets = Render().Targets;
			// A label with no text yet, such as the file picker's folder before a listing, is tapped with no text.
			var target = targets.FirstOrDefault(t => (t.Text ?? string.Empty) == text).Tap ?? targets.FirstOrDefault(t => t.Text?.Contains(text) == true).Tap;
			if (target == null)
				throw new InvalidOperationException("Nulla da toccare con il testo \"" + text + "\"");
			target();
		}

		void Answer(string button)
		{
			if (Dialogs.Count > 0) {
				var dialog = Dialogs[0];
				var chosen = dialog.Buttons.First(b => b.Text == button);
				Dialogs.RemoveAt(0);
				chosen.Handler?.Invoke(dialog, new DialogClickEventArgs(dialog.Buttons.IndexOf(chosen) == 0 ? -1 : -2));
				return;
			}
			var alert = alerts.FirstOrDefault() ?? throw new InvalidOperationException("Nessun avviso aperto");
			if (button != alert.Accept && button != alert.Cancel)
				throw new InvalidOperationException("L'avviso non ha il pulsante \"" + button + "\"");
			alerts.RemoveAt(0);
			alert.SetResult(button == alert.Accept);
		}

		void Back()
		{
			// Back dismisses the first dialog in the list, the oldest one, without calling its
			// handlers. Android's back key cancels the dialog on top.
			if (Dialogs.Count > 0) {
				Dialogs.RemoveAt(0);
				return;
			}
			if (FormsApp?.MainPage?.SendBackButtonPressed() == true)
				return;
			Top?.Finish();
		}
	}
}
