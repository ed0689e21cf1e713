// Stand-in for Xamarin.Forms.Platform.Android and Xamarin.FormsMaps: Forms.Init sets up Forms' platform services for
// the host device, LoadApplication hands the app to it, and the renderers keep a native view per element.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Xamarin.Forms.Internals;

namespace Xamarin
{
	public static class FormsMaps
	{
		// Maps are not shown on the device stand-in.
		public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle)
		{
		}
	}
}

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public class ViewInitializedEventArgs : EventArgs
	{
		public VisualElement View { get; set; }
		public global::Android.Views.View NativeView { get; set; }
	}

	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		public static global::Android.Content.Context Context { get; private set; }

		public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			Context = activity;
			if (IsInitialized)
				return;
			Device.PlatformServices = new PlatformServices();
			Device.Info = new HostDeviceInfo();
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			IsInitialized = true;
		}

		internal static void SendViewInitialized(VisualElement view, global::Android.Views.View nativeView) =>
			ViewInitialized?.Invoke(null, new ViewInitializedEventArgs { View = view, NativeView = nativeView });

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		class HostDeviceInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(HostDevice.Current.Metrics.WidthPixels, HostDevice.Current.Metrics.HeightPixels);
			public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
			public override double ScalingFactor => HostDevice.Current.Metrics.Density;
		}

		class HostTicker : Ticker
		{
			Timer timer;

			protected override void EnableTimer()
			{
				HostDevice.Current.TickerRunning = true;
				timer = new Timer(_ => HostDevice.Current.Post(() => SendSignals()), null, 16, 16);
			}

			protected override void DisableTimer()
			{
				timer?.Dispose();
				timer = null;
				HostDevice.Current.TickerRunning = false;
			}
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !HostDevice.Current.IsMainThread;
			/// <summary>
			/// Always Light here; Forms on Android reads the device's night mode.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			public string RuntimePlatform => Device.Android;

			public void BeginInvokeOnMainThread(Action action) => HostDevice.Current.Post(action);

			public Ticker CreateTicker() => new HostTicker();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input)
			{
				using (var md5 = MD5.Create())
					return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", string.Empty).ToLowerInvariant();
			}

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				// These are fixed sizes that ignore the element type and useOldSizes, which Forms
				// on Android takes into account.
				switch (size) {
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 12;
				case NamedSize.Medium: return 16;
				case NamedSize.Large: return 20;
				default: return 14;
				}
			}

			public Color GetNamedColor(string name) => Color.Default;

			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => HostDevice.HttpWatcher.Unwatched(() => new HttpClient().GetStreamAsync(uri));

			/// <summary>
			/// Throws here, whereas Forms on Android gives the app's isolated storage.
			/// </summary>
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

			/// <summary>
			/// The address is only recorded for inspection. Forms on Android starts a VIEW activity
			/// for it.
			/// </summary>
			public void OpenUriAction(Uri uri) => HostDevice.Current.OpenedUris.Add(uri);

			public void StartTimer(TimeSpan interval, Func<bool> callback) => HostDevice.Current.StartTimer(interval, callback);

			public void QuitApplication() => HostDevice.Current.Quit();

			/// <summary>
			/// Every view measures 100 by 40 here, instead of being measured by its native control.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		public Application FormsApplication { get; private set; }

		protected void LoadApplication(Application application)
		{
			// Only keeps the application. Forms' LoadApplication also sets up the platform and
			// shows the application's main page.
			FormsApplication = application ?? throw new ArgumentNullException(nameof(application));
		}
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public interface IVisualElementRenderer
	{
		global::Android.Views.View NativeControl { get; }
		void SetElement(VisualElement element);
	}

	/// <summary>Keeps a native control for a Forms element; focus requests of the element move the host's focus.</summary>
	public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
	{
		protected ViewRenderer() : base(Forms.Context)
		{
		}

		public TView Element { get; private set; }

		public TNativeView Control { get; private set; }

		global::Android.Views.View IVisualElementRenderer.NativeControl => Control;

		protected abstract TNativeView CreateNativeControl();

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
			if (Control == null && e.NewElement != null) {
				Control = CreateNativeControl();
				AddView(Control);
			}
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		public void SetElement(VisualElement element)
		{
			var old = Element;
			Element = (TView)element;
			Element.PropertyChanged += (s, e) => OnElementPropertyChanged(s, e);
			Element.FocusChangeRequested += (s, e) => {
				HostDevice.Current.SetFocus(Element, e.Focus);
				e.Result = true;
			};
			OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
			Forms.SendViewInitialized(Element, Control);
		}
	}

	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
		/// <summary>
		/// Text is copied once, when the control is made. Later changes to Label.Text don't reach
		/// the TextView, which Forms' LabelRenderer keeps updated.
		/// </summary>
		protected override global::Android.Widget.TextView CreateNativeControl() => new global::Android.Widget.TextView(Context) { Text = Element.Text };
	}

	public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
	{
		protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context) { Text = Element.Text };
	}

	public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
	{
		protected override global::Android.Widget.SearchView CreateNativeControl() => new global::Android.Widget.SearchView(Context);
	}
}
