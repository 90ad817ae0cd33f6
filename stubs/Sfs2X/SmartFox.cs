// Stand-in for the SmartFox client library (Sfs2X): SmartFox, the client; it talks to the in-process GameServer.
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Logging;
using Sfs2X.Requests;

namespace Sfs2X;

public class SmartFox
{
	readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
	readonly Queue<BaseEvent> events = new Queue<BaseEvent>();

	public SmartFox(bool debug)
	{
	}

	public bool UseBlueBox { get; set; }
	public bool IsConnected { get; internal set; }
	public Room LastJoinedRoom { get; internal set; }

	public void AddEventListener(string type, EventListenerDelegate listener)
	{
		if (!listeners.TryGetValue(type, out List<EventListenerDelegate> list))
			listeners[type] = list = new List<EventListenerDelegate>();
		list.Add(listener);
	}

	public void RemoveAllEventListeners() => listeners.Clear();

	// The stand-in writes no log.
	public void AddLogListener(LogLevel level, EventListenerDelegate listener)
	{
	}

	public void Connect(string host, int port) => GameServer.Connect(this);
	public void Disconnect() => GameServer.Drop(this, "manual");
	public void Send(IRequest request) => GameServer.Receive(this, request);

	// Dispatches the events queued so far; those queued meanwhile wait for the next call.
	public void ProcessEvents()
	{
		for (int n = events.Count; n > 0; n--)
		{
			BaseEvent e = events.Dequeue();
			if (listeners.TryGetValue(e.Type, out List<EventListenerDelegate> list))
				foreach (EventListenerDelegate listener in list.ToArray())
					listener(e);
		}
	}

	internal void Queue(string type, Dictionary<string, object> args) => events.Enqueue(new SFSEvent(type, args));
}
