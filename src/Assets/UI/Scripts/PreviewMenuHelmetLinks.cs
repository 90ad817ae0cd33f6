/*
 * Holds scene references for the helmet preview menu, namely its loading bundle, loaded helmets,
 * loading label and progress bar, and replaces the serialized description text.
 */
using UnityEngine;

public class PreviewMenuHelmetLinks : MonoBehaviour {
    public LoadingBundle helmetsLoading;
    public MenuHelmetsLoaded helmetsLoaded;
    public tk2dTextMesh loadinglabel;
    public tk2dUIProgressBar loadingbar;
    [SerializeField]
    private tk2dTextMesh m_HelmetDescription;

    public void UpdateDesc(string desc)
    {
        m_HelmetDescription.text = desc;
    }
}
