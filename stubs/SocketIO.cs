// Stand-in for the socket.io client component (namespace SocketIO). The game's server can't be had and
// isn't rebuilt: Emit logs the event and its JSON and sends nothing; On/Off keep the handlers per event;
// Receive is the host's call that hands in a message that arrived from the server.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONObject data;

		public SocketIOEvent(string name, JSONObject data)
		{
			this.name = name;
			this.data = data;
		}
	}

	public class SocketIOComponent : MonoBehaviour
	{
		readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			if (!handlers.ContainsKey(ev))
				handlers[ev] = new List<Action<SocketIOEvent>>();
			handlers[ev].Add(callback);
		}

		public void Off(string ev, Action<SocketIOEvent> callback)
		{
			if (handlers.ContainsKey(ev))
				handlers[ev].Remove(callback);
		}

		public void Emit(string ev, JSONObject data)
		{
			Debug.Log("socket.io emit " + ev + " " + data);
		}

		public void Receive(string ev, string json)
		{
			var evt = new SocketIOEvent(ev, new JSONObject(json));
			if (handlers.ContainsKey(ev))
				foreach (Action<SocketIOEvent> handler in handlers[ev].ToArray())
					handler(evt);
		}
	}
}
