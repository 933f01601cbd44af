/*
 * Numeric keypad popup for entering an integer up to 500. ShowNumInput stores both callbacks,
 * places the background just under a given text element and starts from the old value. Digits
 * append to NewNum and report it through OnCompleteInput, clear resets to 0, and break reports the
 * old value back and closes. Set passes the result to Affirm and closes. It uses BgRt and
 * bgBounds, which Awake computes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数字按钮控制
/// </summary>
public class ButtonInputNumber : MonoBehaviour
{
    public Button[] btnNums;
    public Button btnClear;
    public Button btnSet;
    public Button btnBreak;
    public Transform bg;
    RectTransform BgRt;
    Bounds bgBounds;

    private IntArrayDelegate OnClickSet;

    public Text textNewNum;
    public Text textOldNum;
    public int oldNum;

    int newNum;
    public int NewNum
    {
        get
        {
            return newNum;
        }
        set
        {
            textNewNum.text = value.ToString();
            newNum = value;
        }
    }

    public IntArrayDelegate OnCompleteInput;
    public IntArrayDelegate Affirm;

    private void OnEnable()
    {
        newNum = 0;
    }


    private void Awake()
    {
        for (int i = 0; i < btnNums.Length; ++i)
        {
            // The digit each key enters is its index in btnNums, so key i must sit at slot i.
            btnNums[i].GetComponent<NumButton>().OnClick = OnClickNum;
            btnNums[i].GetComponent<NumButton>().Num = i;
        }
        btnClear.onClick.AddListener(() =>
        {
            NewNum = 0;
            if (OnCompleteInput != null)
            {

                OnCompleteInput(0);
            }
        });
        btnSet.onClick.AddListener(SetNumber);
        btnBreak.onClick.AddListener(() =>
        {
            if (OnCompleteInput != null)
            {
                OnCompleteInput(oldNum);
            }
            this.gameObject.SetActive(false);
        });
        NewNum = 0;
        textOldNum.text = string.Empty;

        BgRt = bg.GetComponent<RectTransform>();
        // The background's size is measured once, relative to the root, and reused by every
        // ShowNumInput call to place it.
        bgBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.root, BgRt);
    }

    private void OnClickNum(params int[] i)
    {
        // Appends the pressed digit as the new lowest place, capping at 500: 42 then 7 gives 427,
        // while 50 then 3 would give 503 and so becomes 500.
        if (NewNum * 10 + i[0] < 500)
        { NewNum = NewNum * 10 + i[0];}
        else { NewNum = 500; }
        OnCompleteInput(NewNum);
    }

    private void SetNumber()
    {
        // Leaves the keypad open when the value is above 500, which only a larger old value can
        // cause; a value under 10 becomes 10, so 7 is affirmed as 10.
        if (newNum > 500) { return; }
        if (newNum < 10) { newNum = 10; }
        if (Affirm != null)
        {
            Affirm(NewNum);
        }
        this.gameObject.SetActive(false);
    }

    public void ShowNumInput(int OldNum, Transform text, IntArrayDelegate OnCompleteinput, IntArrayDelegate affirm)
    {
        OnCompleteInput = OnCompleteinput;
        Affirm = affirm;
        RectTransform recttf = text.GetComponent<RectTransform>();
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.root, recttf);

        // Drops the background below the text by the two half-heights: a text half-height of 20
        // and a background half-height of 100 put its centre 120 units under the text's centre.
        float f = -bounds.extents.y - bgBounds.extents.y;
        BgRt.anchoredPosition = new Vector2(bounds.center.x, f + bounds.center.y);

        this.gameObject.SetActive(true);
        oldNum = OldNum;
        NewNum = oldNum;
        textOldNum.text = OldNum.ToString();
    }
}
