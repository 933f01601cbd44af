// Popups and overlays, the back stack, and MIDI messages as far as AndroidApp.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each popup is opened, read and closed through clicks, key presses and timed frames on one booted
/// scene. The `said` variable records which callback ran last, and it carries over from one step to
/// the next.
/// </summary>
public class PopupTests
{
    [Fact]
    public void Popups_ShowTheirTextButtonsAndCallBack()
    {
        // Boot resets the game statics and data folders, builds the scene and runs one second of
        // frames, so the server's answers are in before any popup opens.
        Scene.Boot();
        UIManage ui = UIManage.Single;
        string said = null;
        ui.popupTitleCommonality.ShowView("Title", "Text", () => said = "title");
        Host.Run(0.5f);
        Assert.Equal("Title", ui.popupTitleCommonality.TextTitle.text);
        Assert.Equal("Text", ui.popupTitleCommonality.TextHelp.text);
        // Clicking the back button runs the callback given to ShowView and deactivates the popup.
        Scene.Click("PopupTitleCommonality(Clone)/BtnBack");
        Host.Run(0.5f);
        Assert.Equal("title", said);
        Assert.False(ui.popupTitleCommonality.gameObject.activeSelf);
        said = null;
        // Without a callback the same back button leaves `said` null, so a missing callback is
        // skipped rather than invoked.
        ui.popupTitleCommonality.ShowView("Title", "No callback");
        Host.Run(0.5f);
        Scene.Click("PopupTitleCommonality(Clone)/BtnBack");
        Host.Run(0.5f);
        Assert.Null(said);

        ui.popupCommonality.ShowView("Message", () => said = "message");
        Host.Run(0.5f);
        Assert.Equal("Message", Scene.Text("PopupCommonality(Clone)/TextHelp"));
        // Escape closes this popup without running its callback, unlike the back button above.
        Host.Press(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.False(ui.popupCommonality.gameObject.activeSelf);
        Assert.Null(said);

        // Two labels with two callbacks give a row of three children, with B's button at index 2;
        // clicking it runs the second callback.
        ui.hintPanel.ShowHint("Head", "Body", new[] { "A", "B" }, o => said = "A", o => said = "B");
        Host.Frame();
        Transform row = ui.hintPanel.transform.GetChild(2);
        Assert.Equal(3, row.childCount);
        Assert.Equal("B", row.GetChild(2).GetChild(0).GetComponent<Text>().text);
        Host.Click(row.GetChild(2).gameObject);
        Assert.Equal("B", said);
        Assert.Equal("Body", ui.hintPanel.transform.GetChild(1).GetComponent<Text>().text);
        ui.hintPanel.HideHint();
        Host.Frame();
        Assert.False(ui.hintPanel.gameObject.activeSelf);
        // After HideHint and one frame the row is back to a single child, so the added buttons are
        // removed.
        Assert.Equal(1, row.childCount);

        // Show and Hide switch goj at once, with no frame run in between.
        LoadingScript.inst.Show();
        Assert.True(LoadingScript.inst.goj.activeSelf);
        LoadingScript.inst.Hide();
        Assert.False(LoadingScript.inst.goj.activeSelf);

        CountBackwards count = ui.countBackwardsPanel;
        // Trace: at 0.5 s the text is 3, at 1.5 s it is 2 and at 2.5 s it is 1, while `said` still
        // holds B from the hint; at 3.5 s the callback runs and the panel is hidden.
        count.StartCountBackwards(() => said = "go");
        Host.Run(0.5f);
        Assert.Equal("3", count.textNum.text);
        Host.Run(1);
        Assert.Equal("2", count.textNum.text);
        Host.Run(1);
        Assert.Equal("1", count.textNum.text);
        Assert.Equal("B", said);
        Host.Run(1);
        Assert.Equal("go", said);
        Assert.False(count.gameObject.activeSelf);
        // Errors fills from the log handler that Scene.Reset registers, so any logged error or
        // exception in the steps above fails the test.
        Assert.Empty(Scene.Errors);
    }

    [Fact]
    public void BackStack_EscClosesTheTopFirstAndAnEmptyStackDoesNothing()
    {
        Scene.Boot();
        UIManage ui = UIManage.Single;
        // A fresh boot starts with an empty back stack, and Escape on it leaves the home panel
        // showing.
        Assert.Empty(StaticData.BackStack);
        Host.Press(KeyCode.Escape);
        Host.Run(0.1f);
        Assert.True(ui.homePanel.gameObject.activeSelf);
        // popupSet opens first and popupCommonality on top of it, so the first Escape closes only
        // the top one.
        ui.popupSet.ShowView();
        ui.popupCommonality.ShowView("top");
        Host.Run(0.5f);
        Host.Press(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.False(ui.popupCommonality.gameObject.activeSelf);
        Assert.True(ui.popupSet.gameObject.activeSelf);
        Host.Press(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.False(ui.popupSet.gameObject.activeSelf);
        Assert.Empty(StaticData.BackStack);
        Assert.Empty(Scene.Errors);
    }

    [Fact]
    public void MidiNoteOns_OfTheKitBecomePadHits()
    {
        Scene.Boot(); // kit DK-100 from the server: snare 38, kick 36, ride edge 59
        int[] got = null;
        // OnEvent receives the int array that a handled MIDI message produces.
        AndroidApp.single.OnEvent = a => got = a;
        // `got` is cleared before each message, so a message that raises no event returns null
        // instead of the previous array.
        Func<string, int[]> send = message =>
        {
            got = null;
            AndroidApp.single.OnMidiMessage(message);
            return got;
        };
        // Status 144 and 153 both count as note-ons: snare 38 maps to pad 0, kick 36 to pad 9 and
        // ride edge 59 to pad 16, with the velocity passed through as the third value.
        Assert.Equal(new[] { 0, 0, 100 }, send("144|38|100"));
        Assert.Equal(new[] { 0, 9, 90 }, send("153|36|90"));
        Assert.Equal(new[] { 0, 16, 1 }, send("144|59|1"));
        // A note outside the kit still raises an event, with pad -1.
        Assert.Equal(new[] { 0, -1, 100 }, send("144|99|100"));
        // A note-off (128) and a note-on with velocity 0 both raise no event.
        Assert.Null(send("128|38|64"));
        Assert.Null(send("144|38|0"));
    }
}
