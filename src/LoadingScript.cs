/*
 * The loading overlay shown while files download or load.
 */
using UnityEngine;

public class LoadingScript : MonoBehaviour
{
    public static LoadingScript inst;
    /// <summary>
    /// The overlay.
    /// </summary>
    public GameObject goj;

    void Awake()
    {
        inst = this;
    }

    public void Show()
    {
        goj.SetActive(true);
    }

    public void Hide()
    {
        goj.SetActive(false);
    }
}
