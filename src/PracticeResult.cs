/*
 * Runs the practice-mode result panel. A ShowResult overload opens it, rebuilds a row of stars
 * (one per difficulty level of the current piece, all lit or all unlit by a 60% threshold), fills
 * in the name, wrong and combo fields, and may draw a grade as digit images. The score text and
 * the cup are then taken from the hit counts that the MusicGameManage component on
 * "BaseCanvasGame" holds, so those counts must be current before ShowResult is called. Closing
 * returns to the practice page and zeroes those counts. Disabling the panel resets global counters
 * in StaticData.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PracticeResult : MonoBehaviour 
{
    /// <summary>
    /// badCup and GoldCup are switched only by SetCup from a "scoreLevel" value, apart from the Cup
    /// array that JiSuanFenSuBinXianShi picks by percentage.
    /// </summary>
    public GameObject badCup;
    public GameObject GoldCup;
    public GameObject Stars;
    public GameObject Star;
    public Text textname;
    public Text textScore;
    public Text textWrong;
    public Text textCombo;
    public Button BtnClose;
    public Button BtnResult;
    /// <summary>
    /// Pass threshold as a fraction. A GetScore result above 0.6, or a percentage above 60, lights
    /// the stars and selects pass colouring for the digits.
    /// </summary>
    private const float badScore = 0.6f;
    private const float excellentScore = 0.8f;
    private const float perfectScore = 0.9f;
    /// <summary>
    /// Hit weights: a great counts 2 and a perfect (below) counts 5, out of 5 per note. An
    /// all-perfect run therefore scores 1.0, or 100.
    /// </summary>
    private const int great = 2;
    public Transform numberPanel;
    /// <summary>
    /// RGB components from 0 to 255, cast to byte to build the Color32 for the wrong and combo
    /// texts in SetCup.
    /// </summary>
    private static int[] GoodOrange = new int[] { 232, 143, 24 };
    private static int[] GoodOrange1 = new int[] { 187, 68, 34 };
    private static int[] BadBlack = new int[] { 109, 109, 109 };
    private static int[] BadBlack1 = new int[] { 42, 42, 42 };
    private const int perfect = 5;
    /// <summary>
    /// Objects created for the current display, kept so that the next rebuild can destroy them
    /// first.
    /// </summary>
    private List<GameObject> stars;
    private List<imageNumber> number;

    public void Awake()
    {
        BtnClose.onClick.AddListener(() =>
        {
            // Break runs before the MIDI input type is changed.
            Break();
            MidiInputNum.type = EMidiType.E14;
        });
        BtnResult.onClick.AddListener(() =>
        {
            // JiSuanFenSuBinXianShi reads this flag to decide whether any cup other than Cup[0]
            // can be awarded.
            StaticData.MusicIsPlayToOver = true;
            this.gameObject.SetActive(false);
            UIManage.Single.PracticePanel.practicePanel.fun_ChangeMode();
        });
        stars = new List<GameObject>();
        number = new List<imageNumber>();
    }

    /// <summary>
    /// 关闭结果界面，返回练习界面并重置进度
    /// </summary>
    public void Break()
    {
        gameObject.SetActive(false);
        UIManage.Single.PracticePanel.ShowPracticepagePanel();
        UIManage.Single.PracticePanel.practicePanel.ResetPlayProgress();
        // The lookup expects an active object named "BaseCanvasGame". Zeroing Result[0..2] clears
        // the counts that the next JiSuanFenSuBinXianShi call turns into a percentage.
        MusicGameManage musicGameManage = GameObject.Find("BaseCanvasGame").GetComponent<MusicGameManage>();
        musicGameManage.Result[0] = 0;
        musicGameManage.Result[1] = 0;
        musicGameManage.Result[2] = 0;
        textScore.text = "0";
    }
    /// <summary>
    /// 显示评分
    /// </summary>
    public void ShowResult(MusicVO music, int wrong, int combo, int sc)
    {
        Debug.Log("ShowResult1:"+ music.name);
        // Activating the panel first makes Unity run Awake if it has not run yet, so the lists
        // exist before ClearAllStars uses them.
        gameObject.SetActive(true);
        this.ClearAllStars();
        UIManage.Single.MusicGame.CloseShowMGP();
        // 设置杯子
        Debug.Log(sc);
        // Walks menu, then category, then music using the three index strings to reach the current
        // piece. Each index goes through int.Parse, so a non-numeric index throws. A "difficult"
        // value of 2 gives three stars.
        ArrayList categorys = StaticData.hashtable["menu"] as ArrayList;
        Hashtable levelHashtable = categorys[int.Parse(StaticData.onelevelIndex)] as Hashtable;
        ArrayList musics = levelHashtable["category"] as ArrayList;
        Hashtable hashtable = musics[int.Parse(StaticData.twolevelIndex)] as Hashtable;
        ArrayList musiclist = hashtable["music"] as ArrayList;
        Hashtable table = musiclist[int.Parse(StaticData.threelevelIndex)] as Hashtable;
        int count = int.Parse(table["difficult"].ToString()) + 1;//曲谱难度
        for(int i = 0; i < stars.Count; i++)
        {
            Destroy(stars[i]);
        }
        stars.Clear();
        for (int i = 0; i < count; i++)
        {
            // Here sc is a percentage, so every star is lit when sc is above 60 and every star is
            // unlit otherwise.
            AddStar(sc > badScore * 100);
        }
        textname.text = music.name;//曲谱名
        textWrong.text = wrong.ToString();//错误数
        textCombo.text = combo.ToString();//组合数
        // textScore is not set from sc; it comes only from the MusicGameManage counts.
        JiSuanFenSuBinXianShi();
    }

    public void ShowResult(MusicVO music, int[] result, bool isPass)
    {
        Debug.Log("ShowResult2:"+music.name);
        gameObject.SetActive(true);
        this.ClearAllStars();
        UIManage.Single.MusicGame.CloseShowMGP();
        // 设置杯子
        float score = GetScore(result);
        int noteNum = StaticData.noteNum;
        // Example: 10 notes with 6 perfects and 4 greats gives (30 + 8) * 100 / 50 = 76.
        int combinenote = (int)((result[2] * perfect + result[1] * great) * 100 / (noteNum * 5f));
        // If fewer hits are counted than there are notes, the grade is forced to 0.
        if (result[0] + result[1] + result[2] < StaticData.noteNum)
        {
            //还有音符没有播放
            combinenote = 0;
        }
        if (combinenote < 0) {
			combinenote = 0;
		}
        if (combinenote > 100) {
            combinenote = 100;
        }	
        if (combinenote < 0) {
            combinenote = 0;
        }
        // After the clamps, combinenote is an integer from 0 to 100, so a value below 1 is 0 and
        // tempGrade ends up equal to combinenote.
        int tempGrade = combinenote < 1 ? combinenote * 100 : combinenote;
		if (combinenote >= 100) {
			combinenote = 100;
		}
		if (combinenote <= 0) {
			combinenote = 0;
		}
		SetNumber(tempGrade);
		// JiSuanFenSuBinXianShi replaces this text at the end of the method. The digit images keep
		// the weighted grade, while the text shows the hit percentage.
		textScore.text = tempGrade.ToString();

        ArrayList levels = StaticData.hashtable["menu"] as ArrayList;
        Hashtable levelHashtable = levels[int.Parse(StaticData.onelevelIndex)] as Hashtable;
        ArrayList musics = levelHashtable["category"] as ArrayList;
        Hashtable hashtable = musics[int.Parse(StaticData.twolevelIndex)] as Hashtable;
        ArrayList musiclist = hashtable["music"] as ArrayList;
        Hashtable table = musiclist[int.Parse(StaticData.threelevelIndex)] as Hashtable;
        int count = int.Parse(table["difficult"].ToString()) + 1;//曲谱难度
        for (int i = 0; i < stars.Count; i++)
        {
            Destroy(stars[i]);
        }
        stars.Clear();
        for (int i = 0; i < count; i++)
        {
            // score is a 0–1 fraction here, so stars are lit only when it is above 0.6, for
            // example 0.76.
            AddStar(score > badScore);
        }
        textname.text = music.name;//曲谱名
        // result[0] is the wrong count and result[3] is the combo, so the array needs at least
        // four elements.
        textWrong.text = result[0].ToString();//错误数
        textCombo.text = result[3].ToString();//组合数
        JiSuanFenSuBinXianShi();
    }

    private void JiSuanFenSuBinXianShi()
    {
        //根据按的数量计算分量
        MusicGameManage musicGameManage = GameObject.Find("BaseCanvasGame").GetComponent<MusicGameManage>();
        // The percentage counts greats and perfects equally and is truncated. For example, 45 of
        // 50 MIDI notes gives 90.
        int r = (int)((musicGameManage.Result[1] + musicGameManage.Result[2]) * 100f / StaticData.MusicJSONMidiCount);
        textScore.text = r + "";
        // Exactly one Cup entry is shown. Cup[1] is for 90 and above, Cup[2] for 80, Cup[3] for
        // 60, and Cup[0] for anything lower or when the music was not played to the end.
        if(StaticData.MusicIsPlayToOver)
        {
            if (r >= 90)
            {
                for (int i = 0; i < Cup.Length; i++)
                {
                    Cup[i].SetActive(i == 1);
                }
            }
            else if (r >= 80)
            {
                for (int i = 0; i < Cup.Length; i++)
                {
                    Cup[i].SetActive(i == 2);
                }
            }
            else if (r >= 60)
            {
                for (int i = 0; i < Cup.Length; i++)
                {
                    Cup[i].SetActive(i == 3);
                }
            }
            else
            {
                for (int i = 0; i < Cup.Length; i++)
                {
                    Cup[i].SetActive(i == 0);
                }
            }
        }
        else
        {
            for (int i = 0; i < Cup.Length; i++)
            {
                Cup[i].SetActive(i == 0);
            }
        }
    }

    public void AddStar(bool bo)
    {
        // Clones the Star template under Stars, keeping its local layout. Child 0 is the lit look
        // and child 1 the unlit look, so exactly one of them is shown.
        GameObject star = Instantiate(Star);
        star.SetActive(true);
        star.transform.SetParent(Stars.transform, false);
        star.transform.GetChild(0).gameObject.SetActive(bo);
        star.transform.GetChild(1).gameObject.SetActive(!bo);
        stars.Add(star);
    }
    /// <summary>
    /// 计算评分
    /// </summary>
    public float GetScore(int[] result)
    {
        // Returns 0 when there are no notes or when not every note has been judged. Otherwise it
        // returns the weighted fraction; 6 perfects and 4 greats over 10 notes gives 38 / 50 =
        // 0.76.
        int noteNum = StaticData.noteNum;
        if (noteNum == 0)
        {
            return 0;
        }
        //还有音符没有播放
        if (result[0] + result[1] + result[2] < StaticData.noteNum)
        {
            return 0;
        }
        int num = result[2] * perfect + result[1] * great;
        return num / (noteNum * 5f);
    }
    /// <summary>
    /// 根据score分数，设置杯子
    /// </summary>
    public void SetCup(Hashtable ht)
    {
        // Both cups are hidden first. A scoreLevel of 1 then shows badCup and 4 shows GoldCup;
        // levels 2 and 3 show neither. A missing or non-numeric scoreLevel throws.
        badCup.SetActive(false);
        GoldCup.SetActive(false);
        switch (int.Parse(ht["scoreLevel"].ToString()))
        {
            case 1:
                badCup.SetActive(true);
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                GoldCup.SetActive(true);
                break;
            default:
                break;
        }
        // Level 1 turns the wrong and combo texts grey (BadBlack); any other level turns them
        // orange (GoodOrange).
        if (int.Parse(ht["scoreLevel"].ToString()) == 1)
        {
            badCup.SetActive(true);
            textWrong.color = new Color32((byte)BadBlack[0], (byte)BadBlack[1], (byte)BadBlack[2], 255);
            textCombo.color = new Color32((byte)BadBlack[0], (byte)BadBlack[1], (byte)BadBlack[2], 255);
        }
        else
        {
            textWrong.color = new Color32((byte)GoodOrange[0], (byte)GoodOrange[1], (byte)GoodOrange[2], 255);
            textCombo.color = new Color32((byte)GoodOrange[0], (byte)GoodOrange[1], (byte)GoodOrange[2], 255);
            badCup.SetActive(false);
        }
    }


    /// <summary>
    /// 清除所有星星
    /// </summary>
    public void ClearAllStars()
    {
        for (int i = 0; i < stars.Count; i++)
        {
            // Unity destroys objects at the end of the frame, so clearing the list is what keeps
            // them from being counted again.
            Destroy(stars[i].gameObject);
        }
        stars.Clear();
    }

    //截取当前屏幕图像
    IEnumerator SetImg()
    {
        // Waits for the end of the frame so the frame is fully rendered before ReadPixels copies
        // the whole screen. The PNG then overwrites SharePng.png in persistentDataPath.
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        string filename = Application.persistentDataPath + "/SharePng.png";
        File.WriteAllBytes(filename, bytes);
    }

    /// <summary>
    /// Indexed by JiSuanFenSuBinXianShi, which needs at least four entries to show every cup tier.
    /// </summary>
    public GameObject[] Cup;
    public void SetNumber(int num)
    {
        for (int i = 0; i < number.Count; i++)
        {
            Destroy(number[i].gameObject);
        }
        number.Clear();
        // All digits share one pass colour, set for grades above 60.
        bool isPass = num > badScore * 100;
        if (num == 0)
        {
            imageNumber prefab0 = GlobalTool.LoadResource<imageNumber>();
            prefab0.gameObject.SetActive(true);
            prefab0.SetNumberAndColor(0, isPass);//设置数字和是否合格
            number.Add(prefab0);
        }
        while (num > 0)
        {
            // Digits come out least significant first; 76 yields 6, then 7. A zero grade is drawn
            // as a single 0, and a negative grade draws nothing.
            int mod = num % 10;
            imageNumber prefab = GlobalTool.LoadResource<imageNumber>();
            prefab.gameObject.SetActive(true);
            prefab.SetNumberAndColor(mod, isPass);//设置数字和是否合格
            num = num / 10;
            number.Add(prefab);
        }

        // Digits are parented in reverse order, so 7 is attached before 6 and the number reads in
        // normal order.
        for (int i = number.Count - 1; i >= 0; i--)
        {
            number[i].transform.SetParent(numberPanel, false);
        }
    }
    public void OnDisable()
    {
        // Runs whenever the panel is hidden, including from Break and from the result button, and
        // resets the global counters for the next run, with grade back at 100.
        StaticData.correct = 0;
        StaticData.grade = 100;
        StaticData.miss = 0;
        StaticData.Maxcombo = 0;
    }
}
