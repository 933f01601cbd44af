/*
 * The MIDI kit settings screen: shows the chosen kit and steps through the brands.
 */
using UnityEngine;
using UnityEngine.UI;

public class MidiKeyConfig : MonoBehaviour
{
    public Text textBrand;
    public Text textModel;
    public Button btnBrand;
    public Button btnBreak;

    private void Awake()
    {
        btnBrand.onClick.AddListener(NextBrand);
        btnBreak.onClick.AddListener(() => { StaticData.PopBackStack(); Break(); });
    }

    public void ShowMidiKeyConfigPanel()
    {
        StaticData.PushBackStack(Break);
        LoadMidiKey();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Loads the chosen brand's chosen model as the kit in use.
    /// </summary>
    public void LoadMidiKey()
    {
        MidiInputNum.nowMidiConfig = MidiInputNum.GetKeyConfig(StaticData.MidiConfigListIndex, StaticData.MidiSelectIndex);
        textBrand.text = MidiInputNum.nowMidiConfig.brandName;
        textModel.text = MidiInputNum.nowMidiConfig.modelNum;
    }

    /// <summary>
    /// The next brand, from its first model.
    /// </summary>
    void NextBrand()
    {
        StaticData.MidiConfigListIndex = (StaticData.MidiConfigListIndex + 1) % StaticData.MidiConfigListCount;
        StaticData.MidiSelectIndex = 0;
        PlayerPrefs.SetInt("MidiConfigListIndex", StaticData.MidiConfigListIndex);
        PlayerPrefs.SetInt("MidiSelectIndex", 0);
        LoadMidiKey();
    }

    public void Break()
    {
        gameObject.SetActive(false);
    }
}
