/*
 * General popup: ShowView opens it, fills in the title and help text, and stores a callback that
 * the back button runs after hiding the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupTitleCommonality : UIbase
{
    public Text TextTitle;

    public Text TextHelp;

    public Button BtnBack;

    private Action onClose;

    // Use this for initialization
    void Awake()
    {
        BtnBack.onClick.AddListener(delegate ()
        {
            // 关闭弹窗
            HideView();
            if (onClose != null)
            {
                onClose();
            }

        });
    }



    /// <param name="title">标题</param>
    /// <param name="txt">描述</param>
    /// <param name="callBack">回调方法</param>
    public void ShowView(string title,string txt,Action callBack = null)
    {
        ShowView();
        TextTitle.text = title;
        TextHelp.text = txt;

        // Replaces any earlier callback; with null, closing runs nothing extra.
        onClose = callBack;

    }


}
