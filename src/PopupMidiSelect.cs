/*
 * The MIDI model popup: steps through the chosen brand's models.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupMidiSelect : UIbase
{
    public Button BackBtn;
    public Button NextBtn;
    public Text TextModel;

    private void Awake()
    {
        BackBtn.onClick.AddListener(HideView);
        NextBtn.onClick.AddListener(NextModel);
    }

    private void OnEnable()
    {
        // Refreshes the model label on each enable; when no config has been chosen yet, the label
        // keeps whatever text it had.
        if (MidiInputNum.nowMidiConfig != null)
            TextModel.text = MidiInputNum.nowMidiConfig.modelNum;
    }

    void NextModel()
    {
        Hashtable brand = (StaticData.hashtable["brands"] as ArrayList)[StaticData.MidiConfigListIndex] as Hashtable;
        // Steps to the next model of the brand at MidiConfigListIndex and wraps after the last
        // one: with 3 models, index 2 becomes 0.
        StaticData.MidiSelectIndex = (StaticData.MidiSelectIndex + 1) % (brand["models"] as ArrayList).Count;
        PlayerPrefs.SetInt("MidiSelectIndex", StaticData.MidiSelectIndex);
        UIManage.Single.midiKeyConfigPanel.LoadMidiKey();
        TextModel.text = MidiInputNum.nowMidiConfig.modelNum;
    }
}
