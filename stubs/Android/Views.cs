// Stand-in for Mono.Android's Android.App, Android.Views and Android.Widget: views as plain objects that the host
// inflates from layout XML, prints and taps.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidHost;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
	}

	public class ActionBar : Java.Lang.Object
	{
		public int Icon { get; private set; }

		public void SetIcon(int resId) => Icon = resId;
	}

	public class Activity : Context
	{
		public Intent Intent { get; internal set; }
		public ActionBar ActionBar { get; } = new ActionBar();
		public bool IsFinishing { get; private set; }
		public bool HasTitle { get; private set; } = true;
		public View ContentView { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		internal void Create() => OnCreate(null);

		internal void Resume() => OnResume();

		public void Finish()
		{
			IsFinishing = true;
			HostDevice.Current.Finish(this);
		}

		/// <summary>
		/// The action runs at once on the calling thread. Android does that only on the UI thread
		/// and otherwise posts the action to the UI thread's queue.
		/// </summary>
		public void RunOnUiThread(Action action) => action();

		public bool RequestWindowFeature(WindowFeatures feature)
		{
			if (ContentView != null)
				throw new InvalidOperationException("requestFeature() must be called before adding content");
			HasTitle = false;
			return true;
		}

		public void SetContentView(int layoutResId) => ContentView = HostDevice.Current.Inflate(this, layoutResId, null);

		public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

		public Permission CheckSelfPermission(string permission) => HostDevice.Current.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

		public void RequestPermissions(string[] permissions, int requestCode) => HostDevice.Current.PermissionRequests.Add((permissions, requestCode));
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}

	public class AlertDialog : Java.Lang.Object
	{
		public string Message { get; private set; }
		public List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new List<(string, EventHandler<DialogClickEventArgs>)>();

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context)
			{
			}

			public Builder SetMessage(string message)
			{
				dialog.Message = message;
				return this;
			}

			/// <summary>
			/// Each call adds another button, in call order. Android keeps one positive and one
			/// negative button, so a second call there replaces the first.
			/// </summary>
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Buttons.Add((text, handler));
				return this;
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Buttons.Add((text, handler));
				return this;
			}

			public AlertDialog Show()
			{
				HostDevice.Current.Dialogs.Add(dialog);
				return dialog;
			}
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6
	}
}

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum WindowFeatures
	{
		NoTitle = 1
	}

	[Flags]
	public enum SoftInput
	{
		AdjustPan = 32
	}

	public enum TextAlignment
	{
		Inherit = 0,
		Gravity = 1,
		TextStart = 2,
		TextEnd = 3,
		Center = 4
	}

	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		public interface IOnClickListener
		{
			void OnClick(View v);
		}

		public Context Context { get; }
		public Android.Content.Res.Resources Resources => Context.Resources;
		public int Id { get; set; }
		public ViewGroup Parent { get; internal set; }
		public Java.Lang.Object Tag { get; set; }
		public ViewStates Visibility { get; set; }
		public string ContentDescription { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public Drawable Background { get; set; }
		public Color? BackgroundColor { get; private set; }
		public int[] Padding { get; } = new int[4];
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IOnClickListener ClickListener { get; private set; }

		public void SetOnClickListener(IOnClickListener listener) => ClickListener = listener;

		public void SetBackgroundColor(Color color) => BackgroundColor = color;

		public void SetBackgroundResource(int resId) => Background = new Drawable(resId);

		public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;

		public void SetPadding(int left, int top, int right, int bottom)
		{
			Padding[0] = left;
			Padding[1] = top;
			Padding[2] = right;
			Padding[3] = bottom;
		}

		public void RefreshDrawableState()
		{
		}

		public virtual View FindViewById(int id) => Id == id ? this : null;

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
	}

	public class ViewGroup : View
	{
		public ViewGroup(Context context) : base(context)
		{
		}

		public List<View> Children { get; } = new List<View>();

		/// <summary>
		/// Android throws when the child already has a parent. Here the child is added anyway and
		/// its Parent is overwritten.
		/// </summary>
		public void AddView(View child)
		{
			Children.Add(child);
			child.Parent = this;
		}

		public override View FindViewById(int id) => base.FindViewById(id) ?? Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		public LayoutInflater(Context context)
		{
			this.context = context;
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot) => HostDevice.Current.Inflate(context, resource, attachToRoot ? root : null);
	}
}

namespace Android.Widget
{
	public class TextView : View
	{
		public TextView(Context context) : base(context)
		{
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId)
			{
				ActionId = actionId;
			}

			public ImeAction ActionId { get; }
		}

		public string Text { get; set; }
		public float TextSize { get; set; } = 14;
		public PaintFlags PaintFlags { get; set; }
		public Color? TextColor { get; private set; }
		public Color? HintTextColor { get; private set; }
		public ImeAction ImeOptions { get; set; }
		public string ImeActionLabel { get; private set; }

		public event EventHandler<EditorActionEventArgs> EditorAction;

		public void SetTextColor(Color color) => TextColor = color;

		public void SetHintTextColor(Color color) => HintTextColor = color;

		/// <summary>
		/// The unit is ignored and the size is kept as given, where Android converts it to pixels
		/// according to the unit.
		/// </summary>
		public void SetTextSize(Android.Util.ComplexUnitType unit, float size) => TextSize = size;

		/// <summary>
		/// Only the label is kept. The action id that Android stores with it is dropped.
		/// </summary>
		public void SetImeActionLabel(string label, ImeAction actionId) => ImeActionLabel = label;

		/// <summary>The keyboard's action key, as the host presses it.</summary>
		public void OnEditorAction() => EditorAction?.Invoke(this, new EditorActionEventArgs(ImeOptions));
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public int ImageResource { get; private set; }

		public void SetImageResource(int resId) => ImageResource = resId;
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	/// <summary>A search field with the framework's inner parts: the plate holding the text, and the magnifier icon.</summary>
	public class SearchView : LinearLayout
	{
		public SearchView(Context context) : base(context)
		{
			var icon = new ImageView(context) { Id = HostDevice.FrameworkIds["android:id/search_mag_icon"] };
			var plate = new LinearLayout(context) { Id = HostDevice.FrameworkIds["android:id/search_plate"] };
			plate.AddView(new EditText(context) { Id = HostDevice.FrameworkIds["android:id/search_src_text"], LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent) });
			AddView(icon);
			AddView(plate);
		}

		public bool IconifiedByDefault { get; private set; } = true;

		public void SetIconifiedByDefault(bool iconified) => IconifiedByDefault = iconified;
	}

	public interface IListAdapter
	{
		int Count { get; }
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter
	{
		readonly List<T> items;

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
		{
			items = new List<T>(objects);
		}

		public int Count => items.Count;

		public T GetItem(int position) => items[position];

		public void Clear() => items.Clear();

		public void AddAll(ICollection<T> collection) => items.AddRange(collection);

		// The host reads the adapter each time it draws the list.
		public void NotifyDataSetChanged()
		{
		}

		public void NotifyDataSetInvalidated()
		{
		}

		/// <summary>
		/// Each row is a new plain TextView holding the item's ToString. The resource and
		/// textViewResourceId given to the constructor are ignored, where Android inflates that
		/// layout.
		/// </summary>
		public virtual View GetView(int position, View convertView, ViewGroup parent) => new TextView(parent.Context) { Text = items[position]?.ToString() };
	}

	public class ListView : ViewGroup
	{
		public ListView(Context context) : base(context)
		{
		}

		public IListAdapter Adapter { get; set; }

		/// <summary>Called with the row's position and view when a row is tapped.</summary>
		public Action<View, int> ItemClick { get; set; }

		// The host prints every row, so there is no scrolling to keep.
		public void SmoothScrollToPositionFromTop(int position, int offset)
		{
		}
	}
}
