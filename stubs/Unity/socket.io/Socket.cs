// Stand-in for the Unity socket.io client plug-in (Socket, SystemEvents; plug-in not available here): the protocol is
// handed on to NuGet SocketIOClient; events arrive on worker threads and are queued with UnityHost.Engine.Post so the
// handlers run on the frame loop. One handler per event name.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient;

namespace socket.io
{
	public enum SystemEvents { connect, disconnect, reconnect }

	public class Socket
	{
		static readonly List<Socket> open = new List<Socket>();

		// The URL the code asked for (its Authority is used as a key); the connection goes to Engine.Redirect(url).
		public Uri Url { get; private set; }

		SocketIO client;
		bool closed, leaving;
		readonly Dictionary<string, Action<string>> handlers = new Dictionary<string, Action<string>>();
		readonly Dictionary<SystemEvents, Action> sysHandlers = new Dictionary<SystemEvents, Action>();
		readonly Dictionary<SystemEvents, Action<int>> sysIntHandlers = new Dictionary<SystemEvents, Action<int>>();
		readonly List<KeyValuePair<string, object>> pending = new List<KeyValuePair<string, object>>();

		public static Socket Connect(string url)
		{
			var s = new Socket { Url = new Uri(url) };
			s.client = new SocketIO(UnityHost.Engine.Redirect(url), new SocketIOOptions { ReconnectionDelay = 500, ReconnectionDelayMax = 2000 });
			s.client.OnAny((name, response) => s.Post(() => s.Dispatch(name, Payload(response))));
			s.client.OnConnected += (o, e) =>
			{
				bool quiet;
				lock (s.pending) quiet = s.leaving;   // back after a leave: no new sign-in
				s.Flush();
				if (!quiet) s.Post(() => s.Fire(SystemEvents.connect, 0));
			};
			s.client.OnDisconnected += (o, reason) =>
			{
				s.Post(() => s.Fire(SystemEvents.disconnect, 0));
				if (reason == "io server disconnect") s.Start(false, true);   // dropped by the server: join again
			};
			s.client.OnReconnected += (o, attempts) => s.Post(() => s.Fire(SystemEvents.reconnect, attempts));
			lock (open) open.Add(s);
			s.Start(false, false);
			return s;
		}

		public void On(string ev, Action<string> callback) { handlers[ev] = callback; }

		public void On(SystemEvents ev, Action callback) { sysHandlers[ev] = callback; }

		public void On(SystemEvents ev, Action<int> callback) { sysIntHandlers[ev] = callback; }

		public void Off(string ev) { handlers.Remove(ev); }

		// "disconnect" leaves: the connection is dropped (the server sees the player go), then made again (disconnect,
		// then reconnect; no new connect, the player has not signed in again); emits in between wait for it.
		public void Emit(string ev)
		{
			if (ev == "disconnect")
			{
				lock (pending) leaving = true;
				Start(true, true);
			}
			else
				Send(ev, null);
		}

		// The JSON text is sent as a JSON value (an object stays an object).
		public void EmitJson(string ev, string json)
		{
			using (var doc = JsonDocument.Parse(json))
				Send(ev, doc.RootElement.Clone());
		}

		// Closes every socket made so far (for a host that resets the engine between runs).
		internal static void CloseAll()
		{
			lock (open)
			{
				foreach (var s in open)
				{
					s.closed = true;
					var c = s.client;
					Task.Run(async () => { try { await c.DisconnectAsync(); c.Dispose(); } catch (Exception) { } });
				}
				open.Clear();
			}
		}

		void Start(bool leaveFirst, bool announce)
		{
			var c = client;
			Task.Run(async () =>
			{
				try
				{
					if (leaveFirst) await c.DisconnectAsync();
					if (announce) await Task.Delay(500);
					if (closed) return;
					await c.ConnectAsync();
					if (announce) Post(() => Fire(SystemEvents.reconnect, 1));
				}
				catch (Exception e) { Post(() => UnityEngine.Debug.LogWarning("socket: " + e.Message)); }
			});
		}

		void Send(string ev, object data)
		{
			lock (pending)
			{
				if (leaving || !client.Connected)
				{
					pending.Add(new KeyValuePair<string, object>(ev, data));   // sent once connected
					return;
				}
			}
			Emit(client, ev, data);
		}

		void Flush()
		{
			lock (pending)
			{
				leaving = false;
				foreach (var p in pending) Emit(client, p.Key, p.Value);
				pending.Clear();
			}
		}

		static void Emit(SocketIO c, string ev, object data)
		{
			var task = data == null ? c.EmitAsync(ev) : c.EmitAsync(ev, data);
		}

		// First argument as text: a string as itself, anything else as its JSON.
		static string Payload(SocketIOResponse response)
		{
			if (response.Count == 0) return string.Empty;
			var v = response.GetValue(0);
			return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
		}

		void Post(Action a)
		{
			if (!closed) UnityHost.Engine.Post(() => { if (!closed) a(); });
		}

		void Dispatch(string ev, string payload)
		{
			Action<string> h;
			if (handlers.TryGetValue(ev, out h) && Alive(h)) h(payload);
		}

		void Fire(SystemEvents ev, int n)
		{
			Action a;
			Action<int> ai;
			if (sysHandlers.TryGetValue(ev, out a) && Alive(a)) a();
			if (sysIntHandlers.TryGetValue(ev, out ai) && Alive(ai)) ai(n);
		}

		// A handler of a destroyed component is not called: events are handed out on its frames.
		static bool Alive(Delegate d) => !(d.Target is UnityEngine.Object o) || o != null;
	}
}
