/*
 * Settings popup where each button hides this view, and all but Back then open another panel: MIDI
 * selection, key configuration or skin. GetMidiData posts the device id to base/getBrands. On code
 * "1" the callback stores the brand list in StaticData, restores the saved MIDI indexes and has
 * the key configuration panel load its keys; any other code shows an error popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;

public class PopupSet : UIbase
{
    public Button BackBtn;

    public Button MidiSelectBtn;

    public Button MidiConfigBtn;

    public Button MidiSkinBtn;

    public Button BluetoothBtn;

    public GridLayoutGroup MyBtnBox;


    // Use this for initialization
    private void Awake()
    {
        BackBtn.onClick.AddListener(delegate ()
        {
            // 返回
            HideView();
        });

        MidiSelectBtn.onClick.AddListener(delegate ()
        {
            // MIDI选择
            HideView();
            UIManage.Single.popupMidiSelect.ShowView();
        });


        MidiConfigBtn.onClick.AddListener(delegate ()
        {
            // MIDI配置
            HideView();
            UIManage.Single.midiKeyConfigPanel.ShowMidiKeyConfigPanel();
            // The key configuration always opens on the E17 MIDI type.
            MidiInputNum.type = EMidiType.E17;
        });


        MidiSkinBtn.onClick.AddListener(delegate ()
        {
            //界面皮肤
            HideView();
            UIManage.Single.popupSkin.ShowView();
        });

        // Adds a vertical gap of 70 between buttons in the grid.
        MyBtnBox.spacing = new Vector2(0, 70);

        BluetoothBtn.gameObject.SetActive(false);

    }

    public void GetMidiData()
    {
        Hashtable hashtableGetMidiData = new Hashtable();
        hashtableGetMidiData["unique"] = UIManage.Single.popupActive.GetTheOneID();

        HttpMngr.GetSingleton().Post("base/getBrands", hashtableGetMidiData, CallBackGetMidiData);
    }

    // 获取品牌回掉
    private void CallBackGetMidiData(Hashtable ht)
    {
        if (ht["code"].ToString() == "1")
        {
            StaticData.hashtable["brands"] = ht["brands"];


            ArrayList arrayListBrands = StaticData.hashtable["brands"] as ArrayList;



            // PlayerPrefs.GetInt returns 0 when no index was saved, so the first entry is used.
            StaticData.MidiConfigListIndex = PlayerPrefs.GetInt("MidiConfigListIndex");
            StaticData.MidiSelectIndex = PlayerPrefs.GetInt("MidiSelectIndex");
            StaticData.MidiConfigListCount = arrayListBrands.Count;
            UIManage.Single.midiKeyConfigPanel.LoadMidiKey();
        }
        else
        {
            UIManage.Single.popupCommonality.ShowView("获取到未知的品牌信息。请和后台联系，提交你的问题并领取奖励", null);
        }

    }
}
