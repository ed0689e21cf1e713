// Stand-in for XLabs.Forms' portable part: the view factory, BaseView, ViewModel and HybridWebView.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XLabs.Forms.Mvvm
{
	public class BaseView : ContentPage
	{
	}

	public class ViewModel
	{
	}

	public static class ViewFactory
	{
		static readonly Dictionary<Type, Type> views = new Dictionary<Type, Type>();

		public static void Register<TView, TViewModel>() where TView : Page where TViewModel : ViewModel
		{
			views[typeof(TViewModel)] = typeof(TView);
		}

		/// <summary>Builds the view registered for the view model and gives it the view model as BindingContext.</summary>
		public static Page CreatePage<TViewModel, TView>() where TViewModel : ViewModel, new() where TView : Page
		{
			var page = (Page)Activator.CreateInstance(views.TryGetValue(typeof(TViewModel), out var t) ? t : typeof(TView));
			page.BindingContext = new TViewModel();
			return page;
		}
	}
}

namespace XLabs.Forms.Controls
{
	/// <summary>A web view driven from code: the host loads Uri, runs the injected scripts and raises LoadFinished.</summary>
	public class HybridWebView : View
	{
		public Uri Uri { get; set; }

		public List<string> InjectedScripts { get; } = new List<string>();

		public event EventHandler LoadFinished;

		public void InjectJavaScript(string script) => InjectedScripts.Add(script);

		public void OnLoadFinished() => LoadFinished?.Invoke(this, EventArgs.Empty);
	}
}
