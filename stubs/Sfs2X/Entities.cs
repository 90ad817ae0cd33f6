// Stand-in for the SmartFox client library (Sfs2X.Entities): Room, User.
namespace Sfs2X.Entities;

public class Room
{
	public Room(string name, bool isGame = false)
	{
		Name = name;
		IsGame = isGame;
	}

	public string Name { get; }
	public bool IsGame { get; }
}

public class User
{
	public User(string name) => Name = name;

	public string Name { get; }
}
