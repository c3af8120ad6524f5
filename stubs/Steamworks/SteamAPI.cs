// Stand-in for Steamworks.NET: SteamAPI and Callback<T>. Answers to calls are queued and handed to the registered
// callbacks when RunCallbacks runs (SteamManager does that every frame).
using System;
using System.Collections.Generic;

namespace Steamworks {
	public static class SteamAPI {
		static readonly List<object> pending = new List<object>();
		internal static readonly List<Action<object>> callbacks = new List<Action<object>>();

		/// <summary>Starts a client session: answers and callbacks of an earlier session are dropped, and so are its
		/// lobbies. The account's stats and achievements stay.</summary>
		public static bool Init() {
			pending.Clear();
			callbacks.Clear();
			SteamMatchmaking.lobbies.Clear();
			return true;
		}

		internal static void Post(object answer) { pending.Add(answer); }

		public static void RunCallbacks() {
			object[] answers = pending.ToArray();
			pending.Clear();
			foreach (object answer in answers)
				foreach (Action<object> callback in callbacks.ToArray()) callback(answer);
		}
	}

	public class Callback<T> {
		public delegate void DispatchDelegate(T param);

		public static Callback<T> Create(DispatchDelegate func) {
			SteamAPI.callbacks.Add(answer => { if (answer is T t) func(t); });
			return new Callback<T>();
		}
	}
}
