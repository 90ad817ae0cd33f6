// Stand-in for Unity Standard Assets image effects: MotionBlur, Blur. They draw nothing.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
}

public class Blur : MonoBehaviour
{
	public float blurSize;
}
