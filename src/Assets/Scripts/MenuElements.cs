/*
 * Makes a set of menu elements and the background follow this object: each frame it measures how
 * far the object moved since the previous frame and shifts them by that same offset.
 */
using UnityEngine;

public class MenuElements : MonoBehaviour
{
    private Vector3 oldPos;
    public Transform background;
    public Transform bottomMenu;
    public Transform[] elements;

    private void Awake() {
        // Recording the start position here means the first Update sees no movement.
        oldPos = transform.position;
    }

    private void Update() {
        if (transform.position != oldPos) {
            foreach (Transform element in elements) {
                element.position = new Vector3(element.position.x + transform.position.x - oldPos.x,
                                               element.position.y + transform.position.y - oldPos.y,
                                               element.position.z + transform.position.z - oldPos.z);    
            }

            background.transform.position = new Vector3(background.transform.position.x + transform.position.x - oldPos.x,
                                                        background.transform.position.y + transform.position.y - oldPos.y,
                                                        background.transform.position.z + transform.position.z - oldPos.z);
        }
        // Updated every frame, so each movement is applied to the followers only once.
        oldPos = transform.position;
    }
}
