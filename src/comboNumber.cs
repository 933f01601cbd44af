/*
 * Shows a combo count as a row of digit sprites and hides itself at 0. Awake takes the first child
 * of child 1 as the digit template and loads the ten digit sprites; setting Number refills the
 * digits, cloning or destroying Images as needed, and replays a pop-in scale tween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class comboNumber : MonoBehaviour
{
    private int _number;

    public int Number
    {
        get
        {
            return _number;
        }
        set
        {
            _number = value;
            if (value == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            SetNumber(_number);
        }
    }

    public Transform numParent;

    public List<Image> imgNum;

    public Sprite[] sprNums;

    public Vector3 scale;
    private void Awake()
    {
        imgNum = new List<Image>();
        numParent = transform.GetChild(1);
        imgNum.Add(numParent.GetChild(0).GetComponent<Image>());
        sprNums = new Sprite[10];
        for (int i = 0; i < 10; i++)
        {
            sprNums[i] = Resources.Load<Sprite>("UI/Number/" + i);
        }
        imgNum[0].sprite = sprNums[0];
        scale = transform.localScale;
        Resources.UnloadUnusedAssets();
    }

    private void SetNumber(int num)
    {
        // Killing the running tween lets each change restart the pop from half size.
        transform.DOKill();
        transform.localScale = scale / 2;
        transform.DOScale(scale, 0.1f).SetEase(Ease.OutBack);
        int index = 0;
        // Writes digits least significant first: 105 fills imgNum[0..2] with 5, 0, 1 and leaves
        // index at 3.
        while (true)
        {
            int tempNumber = num % 10;
            if (index > imgNum.Count - 1)
            {
                GameObject go = Object.Instantiate(imgNum[0].gameObject);
                go.transform.SetParent(numParent, false);
                imgNum.Add(go.GetComponent<Image>());
            }
            imgNum[index].sprite = sprNums[tempNumber];
            num /= 10;
            index++;
            if (num == 0)
                break;
        }
        // Extra images are destroyed from the end, so showing 7 after 105 leaves one image.
        if (index < imgNum.Count)
        {
            for (int i = imgNum.Count; i > index; i--)
            {
                Object.Destroy(imgNum[i - 1].gameObject);
                imgNum.RemoveAt(i - 1);
            }
        }
    }
}
