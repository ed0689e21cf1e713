// The host device's screen: walks what is shown (Forms pages or an activity's views), makes renderers, loads web
// views, and prints it with what can be tapped and typed into.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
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
		public class Snapshot
		{
			public StringBuilder Text { get; } = new StringBuilder();
			public List<(string Text, Action Tap)> Targets { get; } = new List<(string, Action)>();
			public List<Entry> Entries { get; } = new List<Entry>();

			internal void Line(int depth, string text) => Text.Append(new string(' ', depth * 2)).AppendLine(text);

			internal void Target(int depth, string text, Action tap)
			{
				Line(depth, "[" + text + "]");
				Targets.Add((text, tap));
			}
		}

		int urisShown, callsShown, errorsShown;

		/// <summary>The screen as text: header, content, open alert, what the device was asked to do, errors.</summary>
		public string Screen()
		{
			var shot = Render();
			if (Dialogs.Count > 0)
				shot.Line(0, "AVVISO: " + Dialogs[0].Message + " " + string.Join(" ", Dialogs[0].Buttons.Select(b => "<" + b.Text + ">")));
			if (alerts.Count > 0)
				shot.Line(0, "AVVISO «" + alerts[0].Title + "» " + alerts[0].Message + (alerts[0].Accept != null ? " <" + alerts[0].Accept + ">" : string.Empty) + " <" + alerts[0].Cancel + ">");
			foreach (var uri in OpenedUris.Skip(urisShown))
				shot.Line(0, "aperto: " + uri);
			foreach (var number in Dialled.Skip(callsShown))
				shot.Line(0, "chiamata: " + number);
			foreach (var error in Errors.Skip(errorsShown))
				shot.Line(0, "ERRORE: " + error.GetBaseException().Message);
			(urisShown, callsShown, errorsShown) = (OpenedUris.Count, Dialled.Count, Errors.Count);
			return shot.Text.ToString();
		}

		Snapshot Render()
		{
			var shot = new Snapshot();
			var top = Top;
			if (top == null) {
				shot.Line(0, "(nessuna attività aperta)");
				return shot;
			}
			var label = top.GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
			if (top.HasTitle && label != null)
				shot.Line(0, "== " + label + " ==");
			var formsApp = (top as FormsApplicationActivity)?.FormsApplication;
			if (formsApp != null) {
				SyncAppearing(formsApp.MainPage);
				ShowPage(formsApp.MainPage, shot);
			} else if (top.ContentView != null) {
				ShowView(top.ContentView, shot, 0);
			}
			return shot;
		}

		void ShowPage(Page page, Snapshot shot)
		{
			switch (page) {
			case FlyoutPage flyout:
				if (flyout.IsPresented) {
					shot.Line(0, "MENU");
					ShowPage(flyout.Flyout, shot);
				} else {
					ShowPage(flyout.Detail, shot);
				}
				if (flyout.IsBusy)
					shot.Line(0, "(caricamento…)");
				return;
			case NavigationPage navigation:
				ShowPage(navigation.CurrentPage, shot);
				return;
			}
			if (page.Title != null || page.ToolbarItems.Count > 0)
				shot.Line(0, page.Title + string.Concat(page.ToolbarItems.Select(t => "  [" + t.Text + "]")));
			foreach (var item in page.ToolbarItems)
				shot.Targets.Add((item.Text, () => ((IMenuItemController)item).Activate()));
			if (page is ContentPage content && content.Content != null)
				ShowElement(content.Content, shot, 1);
		}

		static Action TapOf(View view)
		{
			for (Element e = view; e is View v; e = e.Parent) {
				var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
				if (tap != null)
					return () => tap.SendTapped(v);
			}
			return null;
		}

		void ShowElement(Element element, Snapshot shot, int depth)
		{
			if (element is VisualElement visual) {
				if (!visual.IsVisible)
					return;
				EnsureRenderer(visual);
			}
			switch (element) {
			case Label label:
				var tap = TapOf(label);
				var text = label.Text ?? label.FormattedText?.ToString();
				if (tap != null)
					shot.Target(depth, text, tap);
				else if (!string.IsNullOrEmpty(text))
					shot.Line(depth, text);
				return;
			case Entry entry:
				shot.Entries.Add(entry);
				var value = string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text;
				shot.Line(depth, "[" + shot.Entries.Count + (entry.IsFocused ? "*" : string.Empty) + ": " + value + "]");
				return;
			case Button button:
				shot.Target(depth, button.Text, button.SendClicked);
				return;
			case Image image:
				var imageTap = TapOf(image);
				if (imageTap != null)
					shot.Target(depth, "immagine " + (image.Source as FileImageSource)?.File, imageTap);
				return;
			case ActivityIndicator indicator:
				if (indicator.IsRunning)
					shot.Line(depth, "(caricamento…)");
				return;
			case SearchBar search:
				shot.Line(depth, "[cerca: " + (search.Text ?? search.Placeholder) + "]");
				return;
			case WebView web:
				var url = (web.Source as UrlWebViewSource)?.Url;
				if (url != null) {
					shot.Line(depth, "web " + url);
					var source = web.Source;
					if (!loadedPages.ContainsKey(web))
						web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url));
					shot.Line(depth + 1, LoadPage(web, url, ok => web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, ok ? WebNavigationResult.Success : WebNavigationResult.Failure))));
				}
				return;
			case XLabs.Forms.Controls.HybridWebView hybrid:
				if (hybrid.Uri != null) {
					shot.Line(depth, "web " + hybrid.Uri);
					shot.Line(depth + 1, LoadPage(hybrid, hybrid.Uri.ToString(), ok => hybrid.OnLoadFinished()));
				}
				return;
			case Xamarin.Forms.ListView list:
				ShowList(list, shot, depth);
				return;
			}
			foreach (var child in ((IElementController)element).LogicalChildren)
				ShowElement(child, shot, depth + 1);
		}

		void ShowList(Xamarin.Forms.ListView list, Snapshot shot, int depth)
		{
			var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
			if (!list.IsGroupingEnabled) {
				for (int i = 0; i < items.Count; i++) {
					int row = i;
					var cell = items[row];
					shot.Target(depth, CellText(cell), () => list.NotifyRowTapped(row, cell));
				}
				return;
			}
			for (int g = 0; g < items.Count; g++) {
				var group = items.GetGroup(g);
				shot.Line(depth, CellText(group.HeaderContent));
				for (int i = 0; i < group.Count; i++) {
					int groupIndex = g, row = i;
					var cell = group[row];
					shot.Target(depth + 1, CellText(cell), () => list.NotifyRowTapped(groupIndex, row, cell));
				}
			}
		}

		static string CellText(Cell cell)
		{
			switch (cell) {
			case TextCell text:
				return text.Text + (string.IsNullOrEmpty(text.Detail) ? string.Empty : " — " + text.Detail);
			case ViewCell view:
				return string.Join(" ", view.View.Descendants().OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)));
			default:
				return cell?.ToString();
			}
		}

		void ShowView(AView view, Snapshot shot, int depth)
		{
			if (view.Visibility != Android.Views.ViewStates.Visible)
				return;
			Action click = null;
			for (var v = view; v != null && click == null; v = v.Parent)
				if (v.ClickListener != null) {
					var clicked = v;
					click = () => clicked.ClickListener.OnClick(clicked);
				}
			switch (view) {
			case TextView text:
				if (click != null)
					shot.Target(depth, text.Text, click);
				else
					shot.Line(depth, text.Text);
				return;
			case ImageView image:
				if (image.ImageResource != 0)
					shot.Line(depth, "(" + ResourceName("drawable", image.ImageResource) + ")");
				return;
			case Android.Widget.ListView list:
				for (int i = 0; i < (list.Adapter?.Count ?? 0); i++) {
					int position = i;
					var row = list.Adapter.GetView(position, null, list);
					var icon = Flatten(row).OfType<ImageView>().Select(im => ResourceName("drawable", im.ImageResource)).FirstOrDefault();
					var texts = string.Join(" ", Flatten(row).OfType<TextView>().Select(t => t.Text));
					shot.Line(depth, "(" + icon + ") [" + texts + "]");
					shot.Targets.Add((texts, () => list.ItemClick(row, position)));
				}
				return;
			case AViewGroup group:
				foreach (var child in group.Children)
					ShowView(child, shot, depth + 1);
				return;
			}
		}

		static IEnumerable<AView> Flatten(AView view) => new[] { view }.Concat((view as AViewGroup)?.Children.SelectMany(Flatten) ?? Enumerable.Empty<AView>());

		class MainThreadContext : SynchronizationContext
		{
			readonly HostDevice host;

			public MainThreadContext(HostDevice host)
			{
				this.host = host;
			}

			public override void Post(SendOrPostCallback d, object state)
			{
				if (!host.IsMainThread)
					HttpWatcher.Continued();
				host.Post(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state) => d(state);
		}

		/// <summary>Counts the app's HTTP requests in flight, from HttpClient's events, and keeps the app
		/// busy after each response until a continuation is posted back (two seconds at most).</summary>
		internal class HttpWatcher : EventListener
		{
			static readonly AsyncLocal<bool> hostRequest = new AsyncLocal<bool>();
			static int inFlight;
			static int unposted;
			static long lastStop;
			static HttpWatcher listener;

			public static bool Busy => Volatile.Read(ref inFlight) > 0 || (Volatile.Read(ref unposted) > 0 && Environment.TickCount64 - Interlocked.Read(ref lastStop) < 2000);

			public static void Start() => listener = listener ?? new HttpWatcher();

			/// <summary>Runs a request of the host itself, which the app does not wait for.</summary>
			public static Task<T> Unwatched<T>(Func<Task<T>> request) => Task.Run(() => {
				hostRequest.Value = true;
				return request();
			});

			/// <summary>Forgets the responses of requests made outside a run.</summary>
			public static void Forget() => Volatile.Write(ref unposted, 0);

			public static void Continued()
			{
				int seen;
				while ((seen = Volatile.Read(ref unposted)) > 0 && Interlocked.CompareExchange(ref unposted, seen - 1, seen) != seen) {
				}
			}

			// HttpClient writes RequestStart on the caller's thread, before any of its handlers runs.
			protected override void OnEventSourceCreated(EventSource source)
			{
				if (source.Name == "System.Net.Http")
					EnableEvents(source, EventLevel.Informational);
			}

			protected override void OnEventWritten(EventWrittenEventArgs e)
			{
				if (hostRequest.Value)
					return;
				if (e.EventName == "RequestStart")
					Interlocked.Increment(ref inFlight);
				else if (e.EventName == "RequestStop") {
					Interlocked.Decrement(ref inFlight);
					// A response that comes back on the main thread goes on there, with nothing posted.
					if (Current?.IsMainThread != true) {
						Interlocked.Exchange(ref lastStop, Environment.TickCount64);
						Interlocked.Increment(ref unposted);
					}
				}
			}
		}

		/// <summary>Shared preferences kept as JSON in a file of the device's data folder.</summary>
		class FilePreferences : ISharedPreferences, ISharedPreferencesEditor
		{
			readonly string path;
			readonly Dictionary<string, JsonElement> values;

			public FilePreferences(string path)
			{
				this.path = path;
				values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
			}

			/// <summary>
			/// A key that holds something other than a string gives defValue here, where Android
			/// throws ClassCastException.
			/// </summary>
			public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defValue;

			/// <summary>
			/// A key that holds a non-boolean value gives defValue here, where Android throws
			/// ClassCastException.
			/// </summary>
			public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : defValue;

			/// <summary>
			/// Android's editor keeps its changes apart until Apply or Commit. Here the editor is
			/// this object, so each Put is seen by the getters at once, even if Apply is never
			/// called.
			/// </summary>
			public ISharedPreferencesEditor Edit() => this;

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				values[key] = JsonSerializer.SerializeToElement(value);
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value)
			{
				values[key] = JsonSerializer.SerializeToElement(value);
				return this;
			}

			/// <summary>
			/// The whole map is written to the file before this returns, where Android updates
			/// memory and then writes to disk in the background.
			/// </summary>
			public void Apply()
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, JsonSerializer.Serialize(values));
			}
		}
	}
}
