/*
 * Home menu: each feature button opens its panel through UIManage.Single and hides this menu, the
 * exit button asks for confirmation before quitting, and the help button opens a web address
 * fetched from the server. UrlHelp is static and stays empty until GetHomeHelpUrl's response
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Home : MonoBehaviour
{
    public Button btnMetronome;
    public Button btnBasePractice;
    public Button btnCounter;
    public Button btnChangeMidi;
    public Button btnExitGame;
    public Button btnHelp;
    public static string UrlHelp=string.Empty;

    public GameObject ObjPopupExit;
    public Button BtnExitOK;
    public Button BtnExitNO;

    private void Awake()
    {
        ObjPopupExit.SetActive(false);
        btnBasePractice.onClick.AddListener(OnClickbtnBasePractice);
        btnCounter.onClick.AddListener(OnClickbtnCounter);
        btnMetronome.onClick.AddListener(OnClickbtnMetronome);
        btnChangeMidi.onClick.AddListener(OnClickbtnChangeMidi);
        // Frees loaded assets that nothing references any more.
        Resources.UnloadUnusedAssets();
        btnExitGame.onClick.AddListener(OnClickBtnExitGame);
        BtnExitOK.onClick.AddListener(OnClickBtnExitOK);
        BtnExitNO.onClick.AddListener(OnClickBtnExitNO);
        btnHelp.onClick.AddListener(OnClickBtnHelp);
    }


    private void OnClickbtnBasePractice()
    {
        UIManage.Single.basePracticePanel.ShowBasePracticePanel();
        this.gameObject.SetActive(false);
    }

    private void OnClickbtnCounter()
    {
        UIManage.Single.counterPanel.ShowCounterPanel();
        this.gameObject.SetActive(false);
    }

    private void OnClickbtnMetronome()
    {
       UIManage.Single.metronomePanel.ShowMetronomePanel();
       this.gameObject.SetActive(false);
    }

   

    private void OnClickbtnChangeMidi()
    {
        // Opens the settings popup on top of the menu without hiding it.
        UIManage.Single.popupSet.ShowView();
    }

    //退出
    void OnClickBtnExitGame()
    {
        ObjPopupExit.SetActive(true);
    }
    //是
    void OnClickBtnExitOK()
    {
        Application.Quit();
    }
    //否
    void OnClickBtnExitNO()
    {
        ObjPopupExit.SetActive(false);
    }

    void OnClickBtnHelp()
    {
        Debug.Log(UrlHelp);

        // Before the URL arrives, or if the server sent an empty one, a message popup is shown
        // instead.
        if (UrlHelp == string.Empty)
        {
            UIManage.Single.popupCommonality.ShowView("该按钮的链接丢失");
            return;
        }

        if (UrlHelp.Substring(0, 4).ToLower() != "http")
            UrlHelp = "http://" + UrlHelp;
        Debug.Log("Open: "+UrlHelp);
        Application.OpenURL(UrlHelp);
        Debug.Log("Open:" + UrlHelp);
    }

    public void GetHomeHelpUrl()
    {
        HttpMngr.GetSingleton().Get("base/getHelp", new Hashtable(), CallBackGetHomeHelpUrl);
    }
    void CallBackGetHomeHelpUrl(Hashtable hashtable)
    {
        UrlHelp = hashtable["url"].ToString();
    }
}
