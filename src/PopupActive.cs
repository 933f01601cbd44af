/*
 * The activation popup: the device id and the server's activation help. It unlocks nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupActive : UIbase
{
    public Text TextHelp;

    public string GetTheOneID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public void GetActiveHelpTxt()
    {
        HttpMngr.GetSingleton().Get("base/getActiveHelp", new Hashtable(), CallBackGetActiveHelpTxt);
    }

    void CallBackGetActiveHelpTxt(Hashtable ht)
    {
        TextHelp.text = ht["text"].ToString();
    }
}
