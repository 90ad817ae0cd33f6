/*
 * A component whose Start and Update have empty bodies.
 */
using UnityEngine;

public class MusicObj : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
