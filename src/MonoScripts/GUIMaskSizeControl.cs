using UnityEngine;

[RequireComponent(typeof(tk2dUIMask))]
public class GUIMaskSizeControl : MonoBehaviour
{
    public Vector2 size;

    private tk2dUIMask mask;

    // Use this for initialization
    void Awake()
    {
        mask = GetComponent<tk2dUIMask>();
        mask.size = size;
        mask.Build();
    }

    // Update is called once per frame
    void Update()
    {
        mask.size = size;
        mask.Build();
    }
}
