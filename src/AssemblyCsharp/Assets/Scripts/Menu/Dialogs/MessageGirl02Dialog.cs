/// <summary>
/// A subclass of MessageGirl01Dialog that declares no members of its own.
/// </summary>
public class MessageGirl02Dialog : MessageGirl01Dialog
{
}
