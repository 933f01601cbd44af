// Boot, Home's exit and help, the counter screen.
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    [Fact]
    public void Boot_LoadsEveryPanelTheServerDataAndTheSavedSkin()
    {
        Scene.Reset();
        // The skin index is saved before the scene is built so boot picks it up; index 1 shows as
        // the KeHuan sprite and ornaments checked below.
        PlayerPrefs.SetInt("SkinIndex", 1);
        Program.BuildScene(Scene.Server);
        Host.Run(1);
        UIManage ui = UIManage.Single;
        // Every public field of UIManage whose type is a Component must be filled; the field name
        // is the failure message.
        foreach (var field in typeof(UIManage).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
        {
            Assert.True(field.GetValue(ui) as Component != null, field.Name);
        }
        Assert.True(ui.homePanel.gameObject.activeInHierarchy);
        Assert.False(ui.metronomePanel.gameObject.activeSelf);
        Assert.Equal("Basics", ((Hashtable)((ArrayList)StaticData.hashtable["menu"])[0])["name"]);
        Assert.Equal(2, StaticData.MidiConfigListCount);
        Assert.Equal("DK-100", MidiInputNum.nowMidiConfig.modelNum);
        Assert.Equal(Scene.Server + "help.html", Home.UrlHelp);
        Assert.StartsWith("Enter the activation code", ui.popupActive.TextHelp.text);
        Assert.Equal("UI/Skin/KeHuan/BG", ui.MusicGame.SkinGameBG.sprite.name);
        Assert.True(ui.MusicGame.SkinKeHuanGuaJian[0].gameObject.activeSelf);
        Assert.Empty(Scene.Errors);
    }

    [Fact]
    public void Home_ExitAsksFirstAndHelpOpensTheServersLink()
    {
        Scene.Boot();
        GameObject confirm = UIManage.Single.homePanel.ObjPopupExit;
        Scene.Click("btnExitGame");
        Assert.True(confirm.activeSelf);
        Scene.Click("BtnExitNO");
        Assert.False(confirm.activeSelf);
        // NO only hides the confirm box; quitting needs OK.
        Assert.False(Host.QuitRequested);
        Scene.Click("btnExitGame");
        Scene.Click("BtnExitOK");
        Assert.True(Host.QuitRequested);

        Scene.Click("btnHelp");
        Assert.Equal(Scene.Server + "help.html", Host.LastOpenedUrl);
        Home.UrlHelp = "example.org/help";
        Scene.Click("btnHelp");
        Assert.Equal("http://example.org/help", Host.LastOpenedUrl);
        // An empty link opens nothing, so the last opened URL stays the previous one, and after
        // half a second the common popup shows its missing-link text.
        Home.UrlHelp = string.Empty;
        Scene.Click("btnHelp");
        Host.Run(0.5f);
        Assert.True(UIManage.Single.popupCommonality.gameObject.activeSelf);
        Assert.Equal("该按钮的链接丢失", UIManage.Single.popupCommonality.TextHelp.text);
        Assert.Equal("http://example.org/help", Host.LastOpenedUrl);
    }

    [Fact]
    public void Counter_OpensAndBackOrEscReturnsHome()
    {
        Scene.Boot();
        GameObject home = UIManage.Single.homePanel.gameObject;
        GameObject counter = UIManage.Single.counterPanel.gameObject;
        Scene.Click("btnCounter");
        Assert.True(counter.activeSelf);
        Assert.False(home.activeSelf);
        Scene.Click("Counter(Clone)/btnBreak");
        Assert.True(home.activeSelf);
        Assert.False(counter.activeSelf);
        Scene.Click("btnCounter");
        // Escape, given 0.1 s, closes the counter the same way btnBreak does and leaves the back
        // stack empty.
        Host.Press(KeyCode.Escape);
        Host.Run(0.1f);
        Assert.True(home.activeSelf);
        Assert.False(counter.activeSelf);
        Assert.Empty(StaticData.BackStack);
    }
}
