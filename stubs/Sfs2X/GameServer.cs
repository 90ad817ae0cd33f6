// Stand-in for the game's SmartFox server (host/test side, not part of the client library): in-process and plain.
using System;
using System.Collections.Generic;
using System.IO;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X;

public static class GameServer
{
	public static bool Up = true;
	public static string LoginError;
	public static int LoginErrorCode = 2;
	public static string LoginDataPath;
	public static readonly List<ExtensionRequest> Requests = new List<ExtensionRequest>();
	static readonly List<(string cmd, string responseCmd, ISFSObject data)> replies = new List<(string, string, ISFSObject)>();
	static readonly List<SmartFox> clients = new List<SmartFox>();

	// Each later ExtensionRequest `cmd` is answered with EXTENSION_RESPONSE `responseCmd` carrying `data`.
	public static void Reply(string cmd, string responseCmd, ISFSObject data) => replies.Add((cmd, responseCmd, data));

	public static void Push(string cmd, ISFSObject data)
	{
		foreach (SmartFox c in clients)
			Answer(c, cmd, data, null);
	}

	// The server puts the connected clients into a room (as after findgame/creategame): a game room when isGame.
	public static void Join(string roomName, bool isGame)
	{
		foreach (SmartFox c in clients)
		{
			c.LastJoinedRoom = new Room(roomName, isGame);
			c.Queue(SFSEvent.ROOM_JOIN, Args("room", c.LastJoinedRoom));
		}
	}

	public static void DropConnections()
	{
		foreach (SmartFox c in clients.ToArray())
			Drop(c, "unknown");
	}

	public static void Reset()
	{
		Up = true;
		LoginError = null;
		LoginErrorCode = 2;
		Requests.Clear();
		replies.Clear();
		clients.Clear();
	}

	internal static void Connect(SmartFox c)
	{
		if (Up)
		{
			c.IsConnected = true;
			if (!clients.Contains(c))
				clients.Add(c);
		}
		c.Queue(SFSEvent.CONNECTION, Args("success", Up, "errorMessage", Up ? "" : "Connection refused"));
	}

	internal static void Drop(SmartFox c, string reason)
	{
		if (!c.IsConnected)
			return;
		c.IsConnected = false;
		c.LastJoinedRoom = null;
		clients.Remove(c);
		c.Queue(SFSEvent.CONNECTION_LOST, Args("reason", reason));
	}

	// A request sent while not connected reaches no server.
	internal static void Receive(SmartFox c, IRequest request)
	{
		if (!c.IsConnected)
			return;
		switch (request)
		{
			// The zone and password are not checked in this stub, while a real SmartFox server
			// rejects a login to a zone it does not know.
			case LoginRequest r:
				string path = LoginDataPath ?? Path.Combine(AppContext.BaseDirectory, "Sfs2X", "login.json");
				string error = LoginError ?? (File.Exists(path) ? null : "Login data file not found: " + path);
				if (error != null)
					c.Queue(SFSEvent.LOGIN_ERROR, Args("errorMessage", error, "errorCode", LoginErrorCode));
				else
					c.Queue(SFSEvent.LOGIN, Args("user", new User(r.UserName), "data", SFSObject.NewFromJsonData(File.ReadAllText(path))));
				break;
			// Any name joins at once here, so ROOM_JOIN_ERROR is never queued, while a real
			// SmartFox server answers a room it does not have with that error.
			case JoinRoomRequest r:
				c.LastJoinedRoom = new Room(r.Name);
				c.Queue(SFSEvent.ROOM_JOIN, Args("room", c.LastJoinedRoom));
				break;
			case LogoutRequest:
				c.LastJoinedRoom = null;
				c.Queue(SFSEvent.LOGOUT, Args());
				break;
			case ExtensionRequest r:
				Requests.Add(r);
				foreach ((string cmd, string responseCmd, ISFSObject data) in replies.ToArray())
					if (cmd == r.Cmd)
						Answer(c, responseCmd, data, r.Room);
				break;
		}
	}

	static void Answer(SmartFox c, string cmd, ISFSObject data, Room room) => c.Queue(SFSEvent.EXTENSION_RESPONSE, Args("cmd", cmd, "params", data, "room", room));

	static Dictionary<string, object> Args(params object[] pairs)
	{
		Dictionary<string, object> args = new Dictionary<string, object>();
		for (int i = 0; i < pairs.Length; i += 2)
			args[(string)pairs[i]] = pairs[i + 1];
		return args;
	}
}
