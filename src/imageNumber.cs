/*
 * Shows one digit by activating the matching child in both ten-element digit arrays, while
 * SetColor picks which parent set is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class imageNumber : MonoBehaviour {
    public GameObject[] colorNumber;
    public GameObject[] blackNumber;
    public GameObject colorParent;
    public GameObject blackParent;
    public void SetNumberAndColor(int num, bool color)
    {
        SetColor(color);
        SetNumber(num);
    }
    public void SetColor(bool color)
    {
        colorParent.SetActive(color);
        blackParent.SetActive(!color);
    }

    public void SetNumber(int num)
    {
        // Values outside 0 to 9 return early, leaving the previous digit shown.
        if (num < 0 || num > 9)
        {
            return;
        }
        for(int i = 0;i < 10; i++)
        {
            colorNumber[i].SetActive(i == num);
            blackNumber[i].SetActive(i == num);
        }
    }
}
