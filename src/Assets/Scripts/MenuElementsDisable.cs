/*
 * On start, deactivates the menu objects listed by a MenuElements component on this object, or
 * those listed by a MenuPoseControl when no MenuElements is attached.
 */
using UnityEngine;

public class MenuElementsDisable : MonoBehaviour
{
    private MenuElements menuElements;
    
    private void Start() {
        menuElements = GetComponent<MenuElements>();
        // Unity's implicit bool check on a component is false when GetComponent found none, which
        // selects the MenuPoseControl branch.
        if (menuElements) {
            menuElements.background.gameObject.SetActive(false);
            foreach (Transform element in menuElements.elements) {
                element.gameObject.SetActive(false);    
            }
        } else {
            MenuPoseControl menuPoseControl = GetComponent<MenuPoseControl>();
            foreach (Transform element in menuPoseControl.elements) {
                element.gameObject.SetActive(false);
            }
        }
    }
}
