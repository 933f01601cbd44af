using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupTitleCommonality : UIbase
{
    public Text TextTitle;

    public Text TextHelp;

    public Button BtnBack;

    private Action ActAddA;

    // Use this for initialization
    void Awake()
    {
        BtnBack.onClick.AddListener(delegate ()
        {
            // 关闭弹窗
            HideView();
            if (ActAddA != null)
            {
                ActAddA();
            }

        });
    }



    /// <param name="title">标题</param>
    /// <param name="txt">描述</param>
    /// <param name="adda">回调方法</param>
    public void ShowView(string title,string txt,Action adda = null)
    {
        ShowView();
        TextTitle.text = title;
        TextHelp.text = txt;

        ActAddA = adda;

    }


}
