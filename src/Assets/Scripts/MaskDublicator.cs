/*
 * Keeps this object's mask mirroring the example mask, copying its size, depth, anchor and
 * collider setting and rebuilding after each example build, and following its local position every
 * frame.
 */
using UnityEngine;

public class MaskDublicator : MonoBehaviour
{
    public tk2dUIMask example;

    private tk2dUIMask selfmask;

    private void Start()
    {
        selfmask = GetComponent<tk2dUIMask>();
        UpdateParams();

        example.OnMaskBuild += UpdateParams;   
    }

    private void Update()
    {
        transform.localPosition = example.transform.localPosition;
    }

    private void UpdateParams()
    {
        selfmask.size = example.size;
        selfmask.depth = example.depth;
        selfmask.anchor = example.anchor;
        selfmask.createBoxCollider = example.createBoxCollider;
        selfmask.Build();
    }

    private void OnDestroy()
    {
        // Unsubscribes so the example's later builds no longer call into this destroyed component.
        example.OnMaskBuild -= UpdateParams;
    }

}
