/*
 * While the helmet tab is current, covers this button with a lock button and disables its own
 * tk2dUIItem when no helmet is active, or always when isPaintBtn is set. The overlay is removed
 * and the item re-enabled when a helmet becomes active or the tab changes. This polls in Update
 * and keeps at most one overlay.
 */
using UnityEngine;

public class LockBtnForHelmetNone : MonoBehaviour 
{
	public GameObject lockBtn;
	public tk2dSprite   icon;
	public tk2dTextMesh label;
	public tk2dSlicedSprite fill;
	public bool isPaintBtn = false;

	private MenuBottomLockBtn lockBtnComp;
	
	void Update()
	{
		if (SniperArena.currentItem == SniperArena.Items.helmet)
		{
			if(lockBtnComp == null)
			{
				if(Helmets.GetActiveHelmet().type == Helmet.Types.none || isPaintBtn)
				{		
					GameObject lockBtnInst = (GameObject)Instantiate( lockBtn );
					lockBtnComp = lockBtnInst.GetComponent<MenuBottomLockBtn>();
					lockBtnComp.transform.parent = transform;
					// Keeps the prefab's x and y but sets z to this object's local z minus one.
					lockBtnComp.transform.localPosition = new Vector3(lockBtnComp.transform.localPosition.x,
					                                                  lockBtnComp.transform.localPosition.y,
					                                                  transform.localPosition.z - 1);
					lockBtnComp.icon = icon;
					lockBtnComp.text = label;
					lockBtnComp.Setup();

					foreach( Transform trans in lockBtnComp.transform )
					{
						if(trans.name == "Fill")
						{
							// The overlay's child named "Fill" copies its dimensions from this
							// button's fill sprite.
							trans.GetComponent<GUISlicedSpriteCopyDimension>().example = fill;
							break;
						}
					}

					GetComponent<tk2dUIItem>().enabled = false;
				}
			}
			else
			{
				if(!isPaintBtn && Helmets.GetActiveHelmet().type != Helmet.Types.none )
				{
					Destroy(lockBtnComp.gameObject);
					GetComponent<tk2dUIItem>().enabled = true;
				}
			}
		}
		else
		{
			if(lockBtnComp != null)
			{
				Destroy(lockBtnComp.gameObject);
				GetComponent<tk2dUIItem>().enabled = true;
			}
		}
	}
}
