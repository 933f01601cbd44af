/*
 * Modal hint with a title, a message and a variable row of buttons cloned from a hidden template;
 * ShowHint rebuilds the buttons on each call and HideHint removes them before hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HintPanel : UIbase
{
    private Text textTitle;
    private Text textContent;
    private GameObject btnPrefab;
    private List<GameObject> btns;
    public void Awake()
    {
        // Children are found by position: 0 is the title, 1 the message, and the first child of 2
        // is the button template.
        textTitle = transform.GetChild(0).GetComponent<Text>();
        textContent = transform.GetChild(1).GetComponent<Text>();
        btnPrefab = transform.GetChild(2).GetChild(0).gameObject;
        btns = new List<GameObject>();
    }

    public void ShowHint(string title, string content, string[] button, params EventTriggerListener.VoidDel[] callBack)
    {
        ClearButton();
        for (int i = 0; i < button.Length; ++i)
        {
            GameObject btn = Object.Instantiate(btnPrefab);
            btn.SetActive(true);
            btn.transform.SetParent(btnPrefab.transform.parent, false);
            btns.Add(btn);
            btn.transform.GetChild(0).GetComponent<Text>().text = button[i];
            // callBack needs at least as many entries as button has labels; an empty label array
            // shows the hint with no buttons.
            EventTriggerListener.Get(btn).onClick = callBack[i];
        }
        textTitle.text = title;
        textContent.text = content;
        ShowView();
    }

    public void HideHint()
    {
        ClearButton();
        HideView();
    }

    public void ClearButton()
    {
        for (int i = 0; i < btns.Count; ++i)
        {
            // Only the clones are destroyed; the template stays in place for the next call.
            Destroy(btns[i]);
        }
        btns.Clear();
    }
}
