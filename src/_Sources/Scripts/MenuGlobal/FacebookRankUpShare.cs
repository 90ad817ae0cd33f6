using UnityEngine;

// On the bonus dialog's facebook button: shares the new rank.
public class FacebookRankUpShare : MonoBehaviour
{
	void Start()
	{
		GetComponent<tk2dUIItem>().OnClick += Share;
	}

	void Share()
	{
		if (SAFacebook.Instance.IsAuth)
			SAFacebook.Instance.PostRankUpMessage();
	}
}
