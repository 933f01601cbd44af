/*
 * Drives a song's tier menu. Awake finds the practice, four tier and break buttons by child name,
 * and each click reports a code through onClickButton: 0 for practice, 1 to 4 for tiers, -1 for
 * break. A tier button reports only when progress, set by SetActive, is at least its index, so
 * with progress 1 only copper and silver respond. SetActive also shows the indicator of every tier
 * up to progress and marks the tiers below it as passed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;




public class MusicInfoPanel : MonoBehaviour
{
    public IntArrayDelegate onClickButton;
    public Button btnPractice;
    public Button[] btns;
    private Button btnbreak;

    /// <summary>
    /// Highest unlocked tier index; copper needs 0, diamond needs 3.
    /// </summary>
    private int progress;

    private void Awake()
    {
        btns = new Button[4];
        btnPractice = transform.Find("Practice").GetComponent<Button>();
        btns[0] = transform.Find("Copper").GetComponent<Button>();
        btns[1] = transform.Find("Silver").GetComponent<Button>();
        btns[2] = transform.Find("Gold").GetComponent<Button>();
        btns[3] = transform.Find("Diamond").GetComponent<Button>();
        btnbreak = transform.Find("Break").GetComponent<Button>();
        btns[0].onClick.AddListener(delegate ()
        {
            if (progress<0)
            {
                return;
            }
            if (onClickButton != null)
            {
                onClickButton(1);
            }
        });
        btns[1].onClick.AddListener(delegate ()
        {
            if (progress < 1)
            {
                return;
            }
            if (onClickButton != null)
            {

                onClickButton(2);
            }
        });
        btns[2].onClick.AddListener(delegate ()
        {
            if (progress < 2)
            {
                return;
            }
            if (onClickButton != null)
            {
                onClickButton(3);
            }
        });
        btns[3].onClick.AddListener(delegate ()
        {
            if (progress < 3)
            {
                return;
            }
            if (onClickButton != null)
            {
                onClickButton(4);
            }
        });
        btnPractice.onClick.AddListener(delegate ()
        {
            if (onClickButton != null)
            {
                onClickButton(0);
            }
        });
        btnbreak.onClick.AddListener(delegate ()
        {
            // Pops the shared navigation stack before listeners are told -1.
            StaticData.PopBackStack();
            Break();
        });
    }

    public void Break()
    {
        if (onClickButton != null)
        {
            onClickButton(-1);
        }
    }


    /// <summary>
    /// Example: i 2 shows indicators on gold, silver and copper, and pass marks only on silver and
    /// copper, because the top tier is shown without a pass mark.
    /// </summary>
    public void SetActive(int i)
    {
        progress = i;
        AllSetDisActive();
        bool bopass = false;
        while (i+1>=1)
        {
            SetActive(btns[i].transform,true);
            if (bopass)
            {
                SetPassActive(btns[i].transform, true);
            }
            bopass = true;
            i--;
        }
    }

    /// <summary>
    /// Child 1 of a tier button is its indicator, and that indicator's child 1 is the pass mark.
    /// </summary>
    private void SetActive(Transform btn,bool bo)
    {
        btn.GetChild(1).gameObject.SetActive(bo);
    }

    private void AllSetDisActive()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            SetActive(btns[i].transform, false);
            SetPassActive(btns[i].transform, false);
        }
    }

    private void SetPassActive(Transform btn, bool bo)
    {
        btn.GetChild(1).GetChild(1).gameObject.SetActive(bo);
    }

}
