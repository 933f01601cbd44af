/*
 * Lets the player pick a skin and applies it to the game screen. Start ticks the toggle for the
 * saved SkinIndex. Back saves the index of the first ticked toggle, calls SetSkin and hides the
 * popup. SetSkin maps the saved index to a Resources folder, with 1 using KeHuan and 0 or any
 * other value using ShuiGuo. It sets skin-specific decorations, title color and button positions
 * for the two known indexes, then reloads every skinnable sprite and font on the MusicGame screen
 * from that folder.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupSkin : UIbase
{
    public Button BackBtn;

    public Toggle[] TogBox;


    // Use this for initialization
    private void Awake()
    {
        // If no toggle is on, the earlier SkinIndex stays saved and SetSkin applies it again.
        BackBtn.onClick.AddListener(delegate ()
        {
            // 返回
            for (int i = 0; i < TogBox.Length; i++)
            {
                if (TogBox[i].isOn)
                {
                    PlayerPrefs.SetInt("SkinIndex", i);
                    Debug.Log("SkinIndex:" + PlayerPrefs.GetInt("SkinIndex"));
                    break;
                }
            }
            SetSkin();
            HideView();
        });
    }

    void Start()
    {
        int nowSkinIndex = PlayerPrefs.GetInt("SkinIndex");
        SetTog(nowSkinIndex);
    }
    void Update()
    {
    }

    /// <summary>
    /// An index past the end falls back to the first toggle, so 5 with two toggles ticks toggle 0;
    /// every toggle is cleared first so only the chosen one ends ticked.
    /// </summary>
    public void SetTog(int index)
    {
        int togIndex = TogBox.Length > index ? index : 0;
        for (int i = 0; i < TogBox.Length; i++)
        {
            TogBox[i].isOn = false;
        }
        TogBox[togIndex].isOn = true;
    }

    public void SetSkin()
    {
        string strFile = "UI/Skin/";
        // Other indexes change only the folder; decorations, title color and button positions keep
        // whatever the last known skin set.
        switch (PlayerPrefs.GetInt("SkinIndex"))
        {
            case 0:
                strFile += "ShuiGuo/";
                // KeHuan shows the extra decorations and ShuiGuo hides them.
                for (int i = 0; i < UIManage.Single.MusicGame.SkinKeHuanGuaJian.Length; i++)
                {
                    UIManage.Single.MusicGame.SkinKeHuanGuaJian[i].gameObject.SetActive(false);
                }
                UIManage.Single.MusicGame.SkinResultTopNameTxt.color = new Color(183 / 255f, 129 / 255f, 77 / 255f);
                // Result buttons sit 170 either side of centre, at -350 for ShuiGuo and -325 for
                // KeHuan.
                UIManage.Single.MusicGame.SkinResultReBtn.localPosition = new Vector3(170, -350f,0f);
                UIManage.Single.MusicGame.SkinResultBackBtn.localPosition = new Vector3(-170f, -350f, 0f);
                break;
            case 1:
                strFile += "KeHuan/";
                for (int i = 0; i < UIManage.Single.MusicGame.SkinKeHuanGuaJian.Length; i++)
                {
                    UIManage.Single.MusicGame.SkinKeHuanGuaJian[i].gameObject.SetActive(true);
                }
                UIManage.Single.MusicGame.SkinResultTopNameTxt.color = new Color(253 / 255.0f, 1f, 233/255f);
                UIManage.Single.MusicGame.SkinResultReBtn.localPosition = new Vector3(170, -325f, 0f);
                UIManage.Single.MusicGame.SkinResultBackBtn.localPosition = new Vector3(-170f, -325f, 0f);
                break;
            default:
                strFile += "ShuiGuo/";
                break;
        }

        // Paths load from Resources, so index 1 loads "UI/Skin/KeHuan/GuPan/Click".
        for (int i = 0; i < UIManage.Single.MusicGame.SkinClickImageUIBox.Length; i++)
        {
            UIManage.Single.MusicGame.SkinClickImageUIBox[i].sprite = Resources.Load<Sprite>(strFile + "GuPan/Click");
        }

        for (int i = 0; i < UIManage.Single.MusicGame.SkinGuImageUIBox.Length; i++)
        {
            // Sprites are numbered from 1, so array slot 0 loads sprite "1".
            UIManage.Single.MusicGame.SkinGuImageUIBox[i].sprite = Resources.Load<Sprite>(strFile + "GuPan/" + (i + 1).ToString());
        }

        for (int i = 0; i < UIManage.Single.MusicGame.SkinDiaoLuoImageUIBox.Length; i++)
        {
            UIManage.Single.MusicGame.SkinDiaoLuoImageUIBox[i].sprite = Resources.Load<Sprite>(strFile + "DiaoLuo/" + (i + 1).ToString());
        }

        for (int i = 0; i < UIManage.Single.MusicGame.SkinBGImageUIBox.Length; i++)
        {
            // Every background image gets the same Touch sprite.
            UIManage.Single.MusicGame.SkinBGImageUIBox[i].sprite = Resources.Load<Sprite>(strFile + "DiaoLuo/Touch");
        }

        UIManage.Single.MusicGame.SkinMissImage.sprite = Resources.Load<Sprite>(strFile + "MISS");
        UIManage.Single.MusicGame.SkinGoodImage.sprite = Resources.Load<Sprite>(strFile + "GOOD");
        UIManage.Single.MusicGame.SkinPerfectImage.sprite = Resources.Load<Sprite>(strFile + "PERFECT");

        UIManage.Single.MusicGame.SkinResultBG.sprite = Resources.Load<Sprite>(strFile + "Result/BGBig");
        UIManage.Single.MusicGame.SkinResultZhongPingFenImg.sprite = Resources.Load<Sprite>(strFile + "Result/Countscore");
        UIManage.Single.MusicGame.SkinResultErrorCountImg.sprite = Resources.Load<Sprite>(strFile + "Result/ErrorTxt");
        UIManage.Single.MusicGame.SkinResultComboCountImg.sprite = Resources.Load<Sprite>(strFile + "Result/Cobe");
        // Result slots 0 to 3 load SC4, SC1, SC2 and SC3 in that order.
        UIManage.Single.MusicGame.SkinResultGoodImg[0].sprite = Resources.Load<Sprite>(strFile + "Result/SC4");
        UIManage.Single.MusicGame.SkinResultGoodImg[1].sprite = Resources.Load<Sprite>(strFile + "Result/SC1");
        UIManage.Single.MusicGame.SkinResultGoodImg[2].sprite = Resources.Load<Sprite>(strFile + "Result/SC2");
        UIManage.Single.MusicGame.SkinResultGoodImg[3].sprite = Resources.Load<Sprite>(strFile + "Result/SC3");
        UIManage.Single.MusicGame.SkinResultBtnBGImg[0].sprite = Resources.Load<Sprite>(strFile + "Result/Re");
        UIManage.Single.MusicGame.SkinResultBtnBGImg[1].sprite = Resources.Load<Sprite>(strFile + "Result/BackBtn");

        UIManage.Single.MusicGame.SkinGameBtnBack.sprite = Resources.Load<Sprite>(strFile + "Result/BtnBack");

        UIManage.Single.MusicGame.SkinGameBG.sprite = Resources.Load<Sprite>(strFile + "BG");
        UIManage.Single.MusicGame.SkinGameBGSplit.sprite = Resources.Load<Sprite>(strFile + "Split");

        for (int i = 0; i < UIManage.Single.MusicGame.SkinStarImg.Length; i++)
        {
            UIManage.Single.MusicGame.SkinStarImg[i].sprite = Resources.Load<Sprite>(strFile + "Result/Star");
        }

        // The title and all result texts use the skin's one font.
        UIManage.Single.MusicGame.SkinResultTopNameTxt.font = Resources.Load<Font>(strFile + "Result/Font");

        for (int i = 0; i < UIManage.Single.MusicGame.SkinResultShowTxt.Length; i++)
        {
            UIManage.Single.MusicGame.SkinResultShowTxt[i].font = Resources.Load<Font>(strFile + "Result/Font");
        }
    }
}
