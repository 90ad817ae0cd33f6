// Stand-in for the ad plugin (AdvPluginBase): an ad service; shows nothing.

public class AdvPluginBase
{
	public static readonly AdvPluginBase Instance = new AdvPluginBase();

	public void Init(int engine)
	{
	}

	public void SetUserID(string userId)
	{
	}

	public void Preload(int type)
	{
	}

	public void Show(int type)
	{
	}
}
