/*
 * Finds a BottomScroll on the parent in Awake; GoToThisButton asks it to go to this element and
 * does nothing when no scroll was found.
 */
using UnityEngine;

public class MenuUpgradeBaseButton : MonoBehaviour
{

	private BottomScroll m_Scroll;
	
	void Awake()
	{
		if (transform.parent != null)
		{
			m_Scroll = transform.parent.GetComponent<BottomScroll>();
		}
	}
	
	public void GoToThisButton()
	{
		if (m_Scroll != null)
		{
			m_Scroll.GoToElement(this.transform);
		}
	}
}
