// Stand-in for the SmartFox client library (Sfs2X.Requests): requests, which carry their parameters.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests;

public interface IRequest
{
}

public class ExtensionRequest : IRequest
{
	public ExtensionRequest(string cmd, ISFSObject parameters, Room room = null)
	{
		Cmd = cmd;
		Params = parameters;
		Room = room;
	}

	public string Cmd { get; }
	public ISFSObject Params { get; }
	public Room Room { get; }
}

public class JoinRoomRequest : IRequest
{
	/// <summary>
	/// Takes a name only; the real one also takes a password and room to leave.
	/// </summary>
	public JoinRoomRequest(string name) => Name = name;

	public string Name { get; }
}

public class LoginRequest : IRequest
{
	public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
	{
		UserName = userName;
		Password = password;
		ZoneName = zoneName;
		Params = parameters;
	}

	public string UserName { get; }
	public string Password { get; }
	public string ZoneName { get; }
	public ISFSObject Params { get; }
}

public class LogoutRequest : IRequest
{
}
