/*
 * The message popup: a text and a back button that closes it and calls back.
 */
using System;
using UnityEngine.UI;

public class PopupCommonality : UIbase
{
    public Text TextHelp;
    public Button BtnBack;

    private Action onClose;

    private void Awake()
    {
        BtnBack.onClick.AddListener(delegate ()
        {
            HideView();
            if (onClose != null)
            {
                onClose();
            }
        });
    }

    public void ShowView(string txt, Action callBack = null)
    {
        ShowView();
        TextHelp.text = txt;
        onClose = callBack;
    }
}
