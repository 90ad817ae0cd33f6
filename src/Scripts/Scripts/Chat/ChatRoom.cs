/*
 * Static chat state: the message list, an unread counter for each of three rooms, and the user
 * count. UpdateMessages replaces the list, a null array empties it, and AddMessage appends one
 * message. current_room starts at -1, and ResetCounter ignores any room outside the counter array.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public static class ChatRoom
{
	public class Message
	{
		public int user_id;
		public string name;
		public string squad_name;
		public string text;
		public int title_id;
		public int flag_id;
		public int avatar_id;
		public long time;

		public Message(ISFSObject o)
		{
			user_id = o.GetInt("user_id");
			name = o.GetUtfString("name");
			// A null squad name is stored as an empty string.
			squad_name = o.GetUtfString("squad_name") ?? string.Empty;
			text = o.GetUtfString("text");
			title_id = o.GetInt("title_id");
			flag_id = o.GetInt("flag_id");
			avatar_id = o.GetInt("avatar_id");
			time = o.GetLong("time");
		}
	}

	public static List<Message> messages = new List<Message>();
	public static int[] new_message_count = new int[3];
	public static int user_count = 0;

	private static int current_room = -1;

	public static int GetCurrentRoom()
	{
		return current_room;
	}

	/// <summary>
	/// Only the index is stored. Messages and counters stay as they are until ClearMessages,
	/// UpdateMessages or ResetCounter are called.
	/// </summary>
	public static void SwitchRoom(int room)
	{
		current_room = room;
	}

	public static void ResetCounter()
	{
		if (current_room >= 0 && current_room < new_message_count.Length)
			new_message_count[current_room] = 0;
	}

	public static void ClearMessages()
	{
		messages.Clear();
	}

	public static void UpdateMessages(ISFSArray list)
	{
		messages.Clear();
		if (list == null)
			return;
		foreach (ISFSObject o in list)
			messages.Add(new Message(o));
	}

	public static void AddMessage(ISFSObject o)
	{
		messages.Add(new Message(o));
	}
}
