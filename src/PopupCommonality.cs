/*
 * The message popup: a text and a back button that closes it and calls back.
 */
using System;
using UnityEngine.UI;

public class PopupCommonality : UIbase
{
    public Text TextHelp;
    public Button BtnBack;

    private Action ActAddA;

    private void Awake()
    {
        BtnBack.onClick.AddListener(delegate ()
        {
            HideView();
            if (ActAddA != null)
            {
                ActAddA();
            }
        });
    }

    public void ShowView(string txt, Action adda = null)
    {
        ShowView();
        TextHelp.text = txt;
        ActAddA = adda;
    }
}
