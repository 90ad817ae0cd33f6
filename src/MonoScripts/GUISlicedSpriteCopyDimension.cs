using UnityEngine;

public class GUISlicedSpriteCopyDimension : MonoBehaviour
{
	public tk2dSlicedSprite example;
	tk2dSlicedSprite current;
	// Use this for initialization
	void Start () {
		current = GetComponent<tk2dSlicedSprite>();
	}
	
	// Update is called once per frame
	void Update () {
		if(current.dimensions != example.dimensions)
		{
			current.dimensions = example.dimensions;
		}
	}
}
