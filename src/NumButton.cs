/*
 * Digit key: setting Num also writes it into the first child's Text, and a click forwards Num
 * through OnClick, which ButtonInputNumber assigns.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumButton : MonoBehaviour
{

    int num;
    public int Num
    {
        get
        {
            return num;
        }
        set
        {
            num = value;
            transform.GetChild(0).GetComponent<Text>().text = value.ToString();
        }

    }
    public IntArrayDelegate OnClick;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(ClickButton);
    }

    private void ClickButton()
    {

        OnClick(Num);
    }
}
