using UnityEngine;

// On the bonus dialog's facebook button: shares the new level.
public class FacebookLevelUpShare : MonoBehaviour
{
	void Start()
	{
		GetComponent<tk2dUIItem>().OnClick += Share;
	}

	void Share()
	{
		if (SAFacebook.Instance.IsAuth)
			SAFacebook.Instance.PostLevelUpMessage();
	}
}
