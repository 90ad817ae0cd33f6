/*
 * Sets the second material's texture to the mask texture at a given index, logging indexes outside
 * the array.
 */
using UnityEngine;

public class MaskController : MonoBehaviour 
{
	public Texture2D[] helmet_mask_textures;
		
	public void SwitchMask(int maskType)
	{
		if(maskType >= 0 && maskType < helmet_mask_textures.Length)
		{
			renderer.materials [1].mainTexture = helmet_mask_textures[maskType];
		}
		else
		{
			Debug.Log("Can't switch mask to '" + maskType + "', no such mask texture in array");
		}
	}
}
