/*
 * The counter screen; Back and Esc return Home.
 */
using UnityEngine;
using UnityEngine.UI;

public class Counter : MonoBehaviour
{
    public Button btnBreak;

    private void Awake()
    {
        btnBreak.onClick.AddListener(() => { StaticData.PopBackStack(); Break(); });
    }

    public void ShowCounterPanel()
    {
        StaticData.PushBackStack(Break);
        gameObject.SetActive(true);
    }

    public void Break()
    {
        UIManage.Single.homePanel.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
