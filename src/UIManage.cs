/*
 * A scene-wide manager whose Awake instantiates the panels and popups, parents them under the
 * canvas or the layered floors, and orders masks and floors so that each popup tier sits above the
 * one before. Start then fires the startup requests, including a menu POST whose callback stores
 * the menu in StaticData.hashtable and then refreshes the practice and MIDI panels. Other code
 * reaches the panels, file loads and uploads through the static Single. Three working folders are
 * created under persistentDataPath in Awake and are removed, along with two config files, on
 * destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIManage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake before the isActive check, so it is assigned even when panel loading is
    /// skipped; a script whose Awake runs earlier still reads null.
    /// </summary>
    public static UIManage Single;
    public Transform canvas;

    public Home homePanel;
	public Counter counterPanel;
	public Metronome metronomePanel;

    public PracticeSong PracticePanel;

    public BasePractice basePracticePanel;
    public MidiKeyConfig midiKeyConfigPanel;
    public ButtonInputNumber inputPanel;


    public MusicGameManage MusicGame;
    public HintPanel hintPanel;

    public CountBackwards countBackwardsPanel;
    #region 弹窗类

    public PopupSet popupSet;
    public PopupActive popupActive;
    public PopupCommonality popupCommonality;
    public PopupTitleCommonality popupTitleCommonality;
    public PopupMidiSelect popupMidiSelect;
    public PopupBluetoothSelect popupBluetoothSelect;
    public PopupSkin popupSkin;
    #endregion
    #region 遮罩类

    public GameObject mask1;
    public GameObject mask2;
    public GameObject mask3;
    public GameObject floor1;
    public GameObject floor2;
    public GameObject floor3;
    public GameObject eventSystem;
    #endregion

    public GameObject plane;

    /// <summary>
    /// When true, Awake stops right after setting Single and the back stack. Every panel, popup and
    /// mask reference then keeps whatever was assigned in the Inspector.
    /// </summary>
    public bool isActive;
    public GameObject imageBg;

    public const string configPath = "/Config";
    public const string filePath = "/Music";
    public const string pngPath = "/Png";
    private void Awake()
    {

        // A fresh back stack for each manager instance; panels push their Break handlers here, and
        // the Escape key pops and runs them.
        StaticData.BackStack = new Stack<VoidDelegate>();
        Single = this;

        if (isActive)
            return;
        // GameObject.Find only returns active objects, so these scene objects must be active when
        // Awake runs; the masks are switched off at the end.
        mask1 = GameObject.Find("mask1");
        mask2 = GameObject.Find("mask2");
        mask3 = GameObject.Find("mask3");
        floor1 = GameObject.Find("floor1");
        floor2 = GameObject.Find("floor2");
        floor3 = GameObject.Find("floor3");
        imageBg = GameObject.Find("Image");
        eventSystem = GameObject.Find("EventSystem");

        metronomePanel = GlobalTool.LoadResource<Metronome>();
        metronomePanel.transform.SetParent(canvas, false);
        metronomePanel.gameObject.SetActive(false);

        counterPanel = GlobalTool.LoadResource<Counter>();
        counterPanel.transform.SetParent(canvas, false);
        counterPanel.gameObject.SetActive(false);

        homePanel = GlobalTool.LoadResource<Home>();
        homePanel.transform.SetParent(canvas, false);
        homePanel.gameObject.SetActive(true);

        basePracticePanel = GlobalTool.LoadResource<BasePractice>();
        basePracticePanel.transform.SetParent(canvas, false);
        basePracticePanel.gameObject.SetActive(false);

        midiKeyConfigPanel = GlobalTool.LoadResource<MidiKeyConfig>();
        midiKeyConfigPanel.transform.SetParent(canvas, false);
        midiKeyConfigPanel.gameObject.SetActive(false);

        PracticePanel = GlobalTool.LoadResource<PracticeSong>();
        PracticePanel.transform.SetParent(canvas, false);
        PracticePanel.gameObject.SetActive(false);

        countBackwardsPanel = GlobalTool.LoadResource<CountBackwards>();
        // The countdown panel is parented to floor3 rather than the canvas, so it shares the top
        // tier with the level-3 popups.
        countBackwardsPanel.transform.SetParent(floor3.transform, false);
        countBackwardsPanel.gameObject.SetActive(false);


        #region 弹窗加载
        // Each popup is loaded with a tier number and that tier's floor, set to popup type, tied
        // to the tier's mask (which also hides the mask), given the EventSystem object and a new
        // CanvasGroup, then hidden. Tier 1 uses mask1/floor1, tier 2 uses mask2/floor2 and tier 3
        // uses mask3/floor3.
        popupSet = GlobalTool.LoadResourcePopup<PopupSet>(1, floor1);
        popupSet.SetType(1);
        popupSet.BangdingMask(mask1);
        popupSet.AddGroup(eventSystem);
        popupSet.gameObject.SetActive(false);

        popupMidiSelect = GlobalTool.LoadResourcePopup<PopupMidiSelect>(1, floor1);
        popupMidiSelect.SetType(1);
        popupMidiSelect.BangdingMask(mask1);
        popupMidiSelect.AddGroup(eventSystem);
        popupMidiSelect.gameObject.SetActive(false);

        popupBluetoothSelect = GlobalTool.LoadResourcePopup<PopupBluetoothSelect>(1, floor1);
        popupBluetoothSelect.SetType(1);
        popupBluetoothSelect.BangdingMask(mask1);
        popupBluetoothSelect.AddGroup(eventSystem);
        popupBluetoothSelect.gameObject.SetActive(false);

        popupActive = GlobalTool.LoadResourcePopup<PopupActive>(2, floor2);
        popupActive.SetType(1);
        popupActive.BangdingMask(mask2);
        popupActive.AddGroup(eventSystem);
        popupActive.gameObject.SetActive(false);

        popupCommonality = GlobalTool.LoadResourcePopup<PopupCommonality>(3, floor3);
        popupCommonality.SetType(1);
        popupCommonality.BangdingMask(mask3);
        popupCommonality.AddGroup(eventSystem);
        popupCommonality.gameObject.SetActive(false);

        popupTitleCommonality = GlobalTool.LoadResourcePopup<PopupTitleCommonality>(3, floor3);
        popupTitleCommonality.SetType(1);
        popupTitleCommonality.BangdingMask(mask3);
        popupTitleCommonality.AddGroup(eventSystem);
        popupTitleCommonality.gameObject.SetActive(false);

        popupSkin = GlobalTool.LoadResourcePopup<PopupSkin>(1, floor1);
        popupSkin.SetType(1);
        popupSkin.BangdingMask(mask1);
        popupSkin.AddGroup(eventSystem);
        popupSkin.gameObject.SetActive(false);
        #endregion

        // If these objects share one parent, appending them in this order leaves the tail as
        // mask1, floor1, mask2, floor2, mask3, floor3, so each floor covers the lower tiers. The
        // next three calls then move the masks to index 0 one by one, which ends with mask3,
        // mask2, mask1 at the very front.
        mask1.transform.SetAsLastSibling();
        floor1.transform.SetAsLastSibling();
        mask2.transform.SetAsLastSibling();
        floor2.transform.SetAsLastSibling();
        mask3.transform.SetAsLastSibling();
        floor3.transform.SetAsLastSibling();

        mask1.transform.SetSiblingIndex(0);
        mask2.transform.SetSiblingIndex(0);
        mask3.transform.SetSiblingIndex(0);

        mask1.SetActive(false);
        mask2.SetActive(false);
        mask3.SetActive(false);
        ExamineFileIsHave();
    }
    void Start()
    {
        // These calls run in Start, after every Awake in the scene, so the popups and Single they
        // depend on are already assigned.
        popupActive.GetActiveHelpTxt();
	    HttpGetMenu();
        homePanel.GetHomeHelpUrl();

        popupSkin.SetSkin();
    }

	public  void HttpGetMenu()
	{
		Hashtable has = new Hashtable();
		// The request body carries a single key, unique, holding the id returned by popupActive.
		has["unique"] = Single.popupActive.GetTheOneID();
		HttpMngr.GetSingleton().Post("base/getMenu", has, CallBackDownLoadListDir);
	}

	void CallBackDownLoadListDir(Hashtable ht)
	{
		// Only the string "1" counts as success; any other code shows an error popup and leaves
		// StaticData.hashtable unchanged.
		if (ht["code"].ToString() == "1")
		{
            StaticData.hashtable["menu"] = ht["menu"];
            StaticData.hashtable["isActivate"] = ht["isActivate"];
            basePracticePanel.InitOneLevelDirState();
            Single.popupSet.GetMidiData();
        }
        else
        {
            Single.popupCommonality.ShowView("获取未知列表信息。请联系后台管理员及时提交问题。并领取奖励", null);
        }
    }

    public  void CloseAllCoroutine()
    {
        // Stops every coroutine started on this component, including pending loads and uploads,
        // whose OnComplete callbacks then never run.
        StopAllCoroutines();
    }

    //type 0 资源加载 1 本地外部加载  2 网络请求加载
    public Coroutine WWWLoadFile(string File, ObjectDelegate OnComplete, int type = 0)
    {
        Debug.Log(File);
        if (type == 0)
        {
            File = Application.streamingAssetsPath + "/" + File;
            return StartCoroutine(wwwLoadFile(File, OnComplete));
        }
        else if (type == 1)
        {
            return StartCoroutine(wwwLoadFile(File, OnComplete));
        }
        else if (type == 2)
        {
            if (File.Substring(0, 4) != "http")
            {
                File = "http://" + File;
            }
            return StartCoroutine(WWWLoadFromUrl(File, OnComplete));
        }

        return null;
    }

    public void WWWPostFile(byte[] b, string url, string Name, ObjectDelegate OnComplete)
    {
        StartCoroutine(WWWFilePost(b, url, Name, OnComplete));
    }

    /// <summary>
    /// The WWW is disposed when the using block ends, right after OnComplete returns, so a callback
    /// must read the data it needs before returning.
    /// </summary>
    IEnumerator wwwLoadFile(string File, ObjectDelegate OnComplete)
    {
        using (WWW www = new WWW("file:///" + File))
        {
            Debug.Log("加载本地文件|file:///" + File);
            yield return www;
            // On error, a hint with one cancel button is shown; that button hides both the hint
            // and the loading overlay, and OnComplete is not called.
            if (www.isDone)
            {
                if (www.error != null)
                {
                    Debug.Log(www.error + "www.error        whereform:" + File);
                    Single.hintPanel.ShowHint("获取文件失败", "请检测路径是否正确或者文件格式是否正确", new string[] { "取消" }, new EventTriggerListener.VoidDel[] { o => { Single.hintPanel.HideHint(); LoadingScript.inst.Hide(); } });
                }
                else
                {
                    if (OnComplete != null)
                    {
                        Debug.Log(www.error + "OnComplete        whereform:" + File);
                        OnComplete(www);
                    }
                }
            }
        }
    }


    IEnumerator WWWLoadFromUrl(string Url, ObjectDelegate OnComplete)
    {
        using (WWW www = new WWW(Url))
        {
            yield return www;
            Debug.Log(www.url);
            if (www.error != null)
            {
                Debug.Log(www.error + "        whereform:" + Url);
                GlobalTool.TestLog(www.error);
                Single.hintPanel.ShowHint("获取文件失败", "请检测路径是否正确或则文件格式是否正确", new string[] { "取消" }, new EventTriggerListener.VoidDel[] { o => { Single.hintPanel.HideHint(); LoadingScript.inst.Hide(); } });
            }
            else
            {
                if (OnComplete != null)
                {
                    GlobalTool.TestLog(www.url);
                    OnComplete(www);
                }
            }
        }
    }


    /// <summary>
    /// Uploads the bytes as one form field named by str, with file name "png" and type image/png.
    /// On success, OnComplete receives the response text as a string, not the WWW object that the
    /// load methods pass.
    /// </summary>
    IEnumerator WWWFilePost(byte[] by, string url, string str, ObjectDelegate OnComplete)
    {
        Debug.Log(by);
        WWWForm form = new WWWForm();
        Debug.LogError(str);
        form.AddBinaryData(str, by, "png", "image/png");
        using (WWW www = new WWW(url, form))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error + "        whereform:" + url);
                Single.hintPanel.ShowHint("获取文件失败", "请检测路径是否正确或则文件格式是否正确", new string[] { "取消" }, new EventTriggerListener.VoidDel[] { o => { Single.hintPanel.HideHint(); LoadingScript.inst.Hide(); } });

            }
            else
            {
                OnComplete(www.text.ToString());
                Debug.Log(www.text.ToString());
            }
        }
    }

    /// <summary>
    /// Creates whichever of the three working folders is missing; folders that already exist are
    /// left as they are.
    /// </summary>
    private void ExamineFileIsHave()
    {
        if (!GlobalTool.FileIsExist(Application.persistentDataPath + configPath))
            GlobalTool.CreateFolder(Application.persistentDataPath + configPath);
        if (!GlobalTool.FileIsExist(Application.persistentDataPath + filePath))
            GlobalTool.CreateFolder(Application.persistentDataPath + filePath);
        if (!GlobalTool.FileIsExist(Application.persistentDataPath + pngPath))
            GlobalTool.CreateFolder(Application.persistentDataPath + pngPath);
    }


    /// <summary>
    /// Opens the file read-only, allocates an array of its full length and reads into it from
    /// offset 0 in one call; a missing path makes the FileStream constructor throw.
    /// </summary>
    public byte[] ReadLocalFile(string filePath)
    {
        FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        file.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[file.Length];
        file.Read(bytes, 0, (int)file.Length);
        file.Close();
        return bytes;
    }


    /// <summary>
    /// Deletes the working folders and two config files when the manager is destroyed, so anything
    /// saved there does not outlive this object.
    /// </summary>
    private void OnDestroy()
    {
        if (GlobalTool.FileIsExist(Application.persistentDataPath + configPath))
            GlobalTool.DeleteFolder(Application.persistentDataPath + configPath);
        if (GlobalTool.FileIsExist(Application.persistentDataPath + filePath))
            GlobalTool.DeleteFolder(Application.persistentDataPath + filePath);
        if (GlobalTool.FileIsExist(Application.persistentDataPath + pngPath))
            GlobalTool.DeleteFolder(Application.persistentDataPath + pngPath);
        GlobalTool.DeleteFile(Application.persistentDataPath + PracticeSong.CONFIG_PATH);
        GlobalTool.DeleteFile(Application.persistentDataPath + "/" + Metronome.JSONNAME);
    }

}
