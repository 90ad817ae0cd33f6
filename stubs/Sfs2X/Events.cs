// Stand-in for the SmartFox client library (Sfs2X.Core): events and their listener delegate.
using System.Collections.Generic;

namespace Sfs2X.Core;

public delegate void EventListenerDelegate(BaseEvent evt);

public class BaseEvent
{
	internal BaseEvent(string type, Dictionary<string, object> args)
	{
		Type = type;
		Params = args;
	}

	internal string Type { get; }
	public Dictionary<string, object> Params { get; }
}

public class SFSEvent : BaseEvent
{
	public const string CONNECTION = "connection";
	public const string CONNECTION_LOST = "connectionLost";
	public const string EXTENSION_RESPONSE = "extensionResponse";
	public const string LOGIN = "login";
	public const string LOGIN_ERROR = "loginError";
	public const string LOGOUT = "logout";
	public const string PUBLIC_MESSAGE = "publicMessage";
	public const string ROOM_JOIN = "roomJoin";
	public const string ROOM_JOIN_ERROR = "roomJoinError";
	public const string USER_ENTER_ROOM = "userEnterRoom";
	public const string USER_EXIT_ROOM = "userExitRoom";

	internal SFSEvent(string type, Dictionary<string, object> args) : base(type, args)
	{
	}
}
