// Stand-in for Android Support v4 (Android.Support.V4.App): fragment activities and list fragments.
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	public class FragmentManager : Java.Lang.Object
	{
		public IList<Fragment> Fragments { get; } = new List<Fragment>();
	}

	public class FragmentActivity : Android.App.Activity
	{
		public FragmentManager SupportFragmentManager { get; } = new FragmentManager();

		protected override void OnResume()
		{
			base.OnResume();
			foreach (var fragment in SupportFragmentManager.Fragments)
				fragment.OnResume();
		}
	}

	public class Fragment : Java.Lang.Object
	{
		public FragmentActivity Activity { get; internal set; }

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnResume()
		{
		}

		/// <summary>Runs the fragment's creation as a layout's &lt;fragment&gt; does and returns its view.</summary>
		public static View Attach(Fragment fragment, FragmentActivity activity, ViewGroup container)
		{
			fragment.Activity = activity;
			fragment.OnCreate(null);
			var view = fragment.OnCreateView(new LayoutInflater(activity), container, null);
			activity.SupportFragmentManager.Fragments.Add(fragment);
			return view;
		}
	}

	public class ListFragment : Fragment
	{
		IListAdapter listAdapter;

		public ListView ListView { get; private set; }

		public IListAdapter ListAdapter
		{
			get => listAdapter;
			set
			{
				listAdapter = value;
				if (ListView != null)
					ListView.Adapter = value;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			ListView = new ListView(Activity) { Adapter = listAdapter };
			// The position is passed on as the id as well. Android passes the adapter's item id,
			// which need not equal the position.
			ListView.ItemClick = (view, position) => OnListItemClick(ListView, view, position, position);
			return ListView;
		}

		public virtual void OnListItemClick(ListView l, View v, int position, long id)
		{
		}
	}
}
