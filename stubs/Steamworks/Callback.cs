// Stand-in for Steamworks.NET Callback<T>: handlers registered by type, called from SteamAPI.RunCallbacks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Steamworks
{
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private Callback() { }

		/// <summary>
		/// Handlers stay registered for the life of the process; the returned object cannot
		/// unregister, unlike Steamworks.NET, where Unregister or Dispose removes it.
		/// </summary>
		public static Callback<T> Create(DispatchDelegate func)
		{
			CallbackDispatcher.Register(typeof(T), p => func((T)p));
			return new Callback<T>();
		}
	}

	internal static class CallbackDispatcher
	{
		static readonly ConcurrentQueue<object> queue = new ConcurrentQueue<object>();
		static readonly Dictionary<Type, List<Action<object>>> handlers = new Dictionary<Type, List<Action<object>>>();

		public static void Register(Type type, Action<object> handler)
		{
			lock (handlers)
			{
				if (!handlers.TryGetValue(type, out var list)) handlers[type] = list = new List<Action<object>>();
				list.Add(handler);
			}
		}

		/// <summary>Queues a callback; thread-safe.</summary>
		public static void Post(object callback) => queue.Enqueue(callback);

		public static void Dispatch()
		{
			for (int n = queue.Count; n > 0 && queue.TryDequeue(out object cb); n--)
			{
				Action<object>[] list;
				lock (handlers)
				{
					if (!handlers.TryGetValue(cb.GetType(), out var l)) continue;
					list = l.ToArray();
				}
				foreach (var h in list) h(cb);
			}
		}
	}
}
