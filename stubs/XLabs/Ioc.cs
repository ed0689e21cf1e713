// Stand-in for XLabs.Ioc: a resolver holding factories registered by type.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
	public interface IResolver
	{
		T Resolve<T>() where T : class;
	}

	public static class Resolver
	{
		static IResolver current;

		public static bool IsSet => current != null;

		public static void SetResolver(IResolver resolver) => current = resolver;

		/// <summary>Null when nothing is set or the type is not registered.</summary>
		public static T Resolve<T>() where T : class => current?.Resolve<T>();
	}

	public class SimpleContainer : IResolver
	{
		readonly Dictionary<Type, Func<IResolver, object>> factories = new Dictionary<Type, Func<IResolver, object>>();

		public SimpleContainer Register<T>(Func<IResolver, T> factory) where T : class
		{
			factories[typeof(T)] = r => factory(r);
			return this;
		}

		public SimpleContainer Register<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface, new()
		{
			factories[typeof(TInterface)] = r => new TImplementation();
			return this;
		}

		public IResolver GetResolver() => this;

		public T Resolve<T>() where T : class => factories.TryGetValue(typeof(T), out var f) ? (T)f(this) : null;
	}
}
