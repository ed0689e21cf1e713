// Stand-in for Mono.Android (Android.App, .Content, .Content.PM, .Content.Res, .OS, .Preferences, .Provider,
// .Runtime, .Util, .Graphics, Android.Manifest, Android.Resource): members that GallaLor.Droid calls, doing the
// host's work through AndroidHost.HostDevice.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
			public const string GetAccounts = "android.permission.GET_ACCOUNTS";
		}
	}

	public static class Resource
	{
		public static class Id
		{
			public const int Text1 = 16908308;
		}

		public static class Color
		{
			public const int Transparent = 17170445;
		}
	}
}

namespace Android.Runtime
{
	public static class Extensions
	{
		/// <summary>
		/// Here this is a plain C# cast that throws InvalidCastException on a mismatch.
		/// Mono.Android's JavaCast asks the Java side and can wrap an interface that the object
		/// implements only in Java.
		/// </summary>
		public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
	}
}

namespace Android.Util
{
	public enum ComplexUnitType
	{
		Px,
		Dip,
		Sp
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int r, int g, int b)
		{
			R = r;
			G = g;
			B = b;
		}

		public int R { get; }
		public int G { get; }
		public int B { get; }

		public static Color White => new Color(255, 255, 255);
		public static Color Black => new Color(0, 0, 0);
		public static Color Gray => new Color(136, 136, 136);

		public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
	}

	[Flags]
	public enum PaintFlags
	{
		None = 0,
		UnderlineText = 8,
		StrikeThruText = 16,
		FakeBoldText = 32
	}
}

namespace Android.Graphics.Drawables
{
	/// <summary>A drawable resource, known by its id.</summary>
	public class Drawable : Java.Lang.Object
	{
		public Drawable(int id)
		{
			Id = id;
		}

		public int Id { get; }
	}
}

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public Android.Util.DisplayMetrics DisplayMetrics => HostDevice.Current.Metrics;

		/// <summary>
		/// Here any id gives a drawable, with no check. Android throws Resources.NotFoundException
		/// for an unknown id.
		/// </summary>
		public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable(id);

		/// <summary>Finds "package:type/name" among the framework ids the host's views use; 0 when unknown.</summary>
		public int GetIdentifier(string name, string defType, string defPackage) => HostDevice.FrameworkIds.TryGetValue(name, out var id) ? id : 0;
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}

	public enum PackageInfoFlags
	{
		None = 0
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	/// <summary>Answers from the app's AndroidManifest.xml.</summary>
	public class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var host = HostDevice.Current;
			// Here an unknown package throws InvalidOperationException rather than Android's
			// PackageManager.NameNotFoundException, and flags are ignored.
			if (packageName != host.PackageName)
				throw new InvalidOperationException("NameNotFoundException: " + packageName);
			return new PackageInfo { PackageName = host.PackageName, VersionName = host.VersionName, VersionCode = host.VersionCode };
		}
	}
}

namespace Android.Content
{
	public class ContentResolver : Java.Lang.Object
	{
	}

	public class Context : Java.Lang.Object
	{
		public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
		public string PackageName => HostDevice.Current.PackageName;
		public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
		public ContentResolver ContentResolver { get; } = new ContentResolver();

		/// <summary>
		/// Here only the layout inflater is served, and every other name gives null. Android
		/// returns its other system services by name too.
		/// </summary>
		public Java.Lang.Object GetSystemService(string name) => name == "layout_inflater" ? new Android.Views.LayoutInflater(this) : null;

		public void StartActivity(Type type) => HostDevice.Current.StartActivity(new Intent(this, type));

		public void StartActivity(Intent intent) => HostDevice.Current.StartActivity(intent);
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(Context context, Type type)
		{
			Component = type;
		}

		public string Action { get; set; }
		public Type Component { get; set; }
		public string DataString { get; set; }
		public Android.OS.Bundle Extras { get; set; }
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		void Apply();
	}

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			return HostDevice.Current.Preferences;
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>
			/// Here any other name gives null, whereas Android returns the stored secure setting.
			/// </summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? HostDevice.Current.AndroidId : null;
		}
	}
}

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		JellyBean = 16,
		M = 23
	}

	public static class Build
	{
		public static string Model => HostDevice.Current.Model;
		public static string Manufacturer => HostDevice.Current.Manufacturer;

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => (BuildVersionCodes)HostDevice.Current.SdkInt;
			public static string Release => HostDevice.Current.Release;
		}
	}

	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void PutInt(string key, int value) => values[key] = value;

		public void PutBoolean(string key, bool value) => values[key] = value;

		public void PutString(string key, string value) => values[key] = value;

		public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
	}
}
