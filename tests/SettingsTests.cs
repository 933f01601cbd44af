// Settings: MIDI model and brand choices, the skin; MidiKey's bad data.
using System;
using System.Collections;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void Settings_ModelAndBrandAreSavedAndLoadTheirKit()
    {
        // Each choice is checked in three places: the label on screen, the saved PlayerPrefs
        // index, and MidiInputNum.nowMidiConfig, which holds the kit values MIDI input is read
        // with.
        Scene.Boot();
        Scene.Click("btnChangeMidi");
        Host.Run(0.5f);
        Scene.Click("MidiSelectBtn");
        Host.Run(0.5f);
        Assert.Equal("DK-100", Scene.Text("PopupMidiSelect(Clone)/TextModel"));
        // NextBtn moves to the second model, saves index 1 and loads that model's kit (tonggu1 50,
        // gudi 35) right away.
        Scene.Click("NextBtn");
        Assert.Equal("DK-200", Scene.Text("PopupMidiSelect(Clone)/TextModel"));
        Assert.Equal(1, PlayerPrefs.GetInt("MidiSelectIndex"));
        Assert.Equal(50, MidiInputNum.nowMidiConfig.tonggu1);
        Assert.Equal(35, MidiInputNum.nowMidiConfig.gudi);
        Scene.Click("PopupMidiSelect(Clone)/BackBtn");
        Host.Run(0.5f);

        Scene.Click("btnChangeMidi");
        Host.Run(0.5f);
        Scene.Click("MidiConfigBtn");
        Host.Run(0.5f);
        Assert.Equal("DK-200", Scene.Text("textModel"));
        // Choosing the next brand saves brand index 1, resets the model index to 0 and loads that
        // brand's first model.
        Scene.Click("btnBrand");
        Assert.Equal("BeatWorks", Scene.Text("textBrand"));
        Assert.Equal("BW-1", Scene.Text("textModel"));
        Assert.Equal(1, PlayerPrefs.GetInt("MidiConfigListIndex"));
        Assert.Equal(0, PlayerPrefs.GetInt("MidiSelectIndex"));
        Assert.Equal("BW-1", MidiInputNum.nowMidiConfig.modelNum);
        Assert.Equal(48, MidiInputNum.nowMidiConfig.tonggu1);
        Scene.Click("MidiKeyConfig(Clone)/btnBreak");
        // btnBreak destroys the config popup rather than hiding it, so Find no longer locates it.
        Assert.Null(Host.Find("MidiKeyConfig(Clone)"));
        Assert.Empty(Scene.Errors);
    }

    [Fact]
    public void Skin_IsSavedAndItsSpritesApplied()
    {
        Scene.Boot();
        MusicGameManage game = UIManage.Single.MusicGame;
        // A fresh boot uses skin 0, so its sprites come from the ShuiGuo folder.
        Assert.Equal("UI/Skin/ShuiGuo/BG", game.SkinGameBG.sprite.name);
        Scene.Click("btnChangeMidi");
        Host.Run(0.5f);
        Scene.Click("MidiSkinBtn");
        Host.Run(0.5f);
        Scene.Click("TogBox0"); // the placeholder has no ToggleGroup: switch the first off by hand
        Scene.Click("TogBox1");
        Scene.Click("PopupSkin(Clone)/BackBtn");
        Host.Run(0.5f);
        Assert.Null(Host.Find("PopupSkin(Clone)"));
        // Going back saves SkinIndex 1 and reapplies every skinned element from the KeHuan folder:
        // background, drum pads, result font and the KeHuan-only hanging parts.
        Assert.Equal(1, PlayerPrefs.GetInt("SkinIndex"));
        Assert.Equal("UI/Skin/KeHuan/BG", game.SkinGameBG.sprite.name);
        Assert.Equal("UI/Skin/KeHuan/GuPan/3", game.SkinGuImageUIBox[2].sprite.name);
        Assert.Equal("UI/Skin/KeHuan/Result/Font", game.SkinResultTopNameTxt.font.name);
        Assert.True(game.SkinKeHuanGuaJian[0].gameObject.activeSelf);
    }

    [Fact]
    public void MidiKey_MissingKeyOrBadNumberThrows()
    {
        Scene.Boot();
        // Digs out the first model of the first brand in StaticData.hashtable and edits it in
        // place, which GetKeyConfig(0, 0) then reads.
        var model = (Hashtable)((ArrayList)((Hashtable)((ArrayList)StaticData.hashtable["brands"])[0])["models"])[0];
        model.Remove("gudi");
        // A missing gudi key throws NullReferenceException, and a value that is not a number
        // throws FormatException.
        Assert.Throws<NullReferenceException>(() => MidiInputNum.GetKeyConfig(0, 0));
        model["gudi"] = "3x";
        Assert.Throws<FormatException>(() => MidiInputNum.GetKeyConfig(0, 0));
    }
}
