/*
 * Runs a song-picking screen: a vertical ScrollRect of MusicListCell items, where the cell nearest
 * the scroll view's center is flagged selected, and panels for song info, practice and results are
 * swapped in and out. LoadConfig, LoadConfig2 and LoadConfig3 rebuild cellList from Hashtable
 * lists, each attaching its own click callback, then route AndroidApp events to OnClickKeyAndDrum
 * and jump back to the top. A first click or key move scrolls a cell to the middle through
 * MoveToMid; acting on the already selected cell either extends or trims the '|'-separated path in
 * StaticData.selectMusic, or opens the info panel. nowIndex and minIndex are shared by all these
 * paths and must stay valid indexes into cellList, and for song lists also into musicList.
 * ScoreView is a ScrollRect that also reports the end of a drag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PracticeSong : MonoBehaviour
{
    /// <summary>
    /// File name appended to Application.persistentDataPath for the local list that ReadLocalList
    /// loads and WriteLocalList saves.
    /// </summary>
    public const string CONFIG_PATH = "/MusicList.json";

    /// <summary>
    /// Layout group holding the cells; Start sets its top and bottom padding and its height from
    /// the scroll view.
    /// </summary>
    public GridLayoutGroup content;

    public ScrollRect scrolView;
    /// <summary>
    /// Cells in display order; the index each cell is given at creation equals its position here,
    /// which the scroll math and nowIndex rely on.
    /// </summary>
    List<MusicListCell> cellList;

    /// <summary>
    /// Filled only by LoadConfig3, in the same order as its song cells, so musicList[nowIndex] is
    /// the song behind that cell; the return cell appended after them has no entry.
    /// </summary>
    List<MusicVO> musicList;

    float height;

    /// <summary>
    /// Index of the cell that key navigation, ShowMusicInfoPanel and CallBackGetMusicConfig act on;
    /// set by clicks, key events and OnDragPanel.
    /// </summary>
    int nowIndex = 0;

    /// <summary>
    /// Index of the cell OnDragPanel last flagged as selected; OnDragPanel clears that cell's flag
    /// before searching, so this must stay inside cellList.
    /// </summary>
    int minIndex = 0;


    /// <summary>
    /// Smallest center distance found so far during the current OnDragPanel pass.
    /// </summary>
    float min = 0;


    /// <summary>
    /// Multiplier applied to each cell's distance from the center before it is passed to SetPosY.
    /// </summary>
    public float offset = 1;

    MusicInfoPanel infoPanel;

    public Button btnStart;
    public Button btnbreak;

    public PracticeResult resultPanel;

    public PracticeMode practicePanel;

    public GameObject[] L_BtnBox;

    /// <summary>
    /// Contents of the local JSON file, replaced by whatever ReadLocalList deserializes.
    /// </summary>
    public Dictionary<string, object> localList;

    /// <summary>
    /// Name and progress of the song last passed to RequestMusicList.
    /// </summary>
    private Dictionary<string, object> nowMusicConfig;

    public void OnEnable()
    {
    }

    /// <summary>
    /// Wires button and panel callbacks before Start runs; the info panel is taken from this
    /// object's second child, so the child order in the hierarchy matters.
    /// </summary>
    public void Awake()
    {
        localList = new Dictionary<string, object>();
        nowMusicConfig = new Dictionary<string, object>();
        // Every scroll change re-runs OnDragPanel, so programmatic scrolling by MoveToMid and
        // SetNormalizedPosition also moves the selection.
        scrolView.onValueChanged.AddListener(OnDragPanel);
        
        cellList = new List<MusicListCell>();
        musicList = new List<MusicVO>();
        //btn mode submit back
        btnStart.onClick.AddListener(()=>
        {
            SelectMusic();
        });

        btnbreak.onClick.AddListener(() =>
        {
            // Pops this screen's back stack entry before handing control to the base practice
            // panel.
            StaticData.PopBackStack();
            Break();
        });


        infoPanel = transform.GetChild(1).GetComponent<MusicInfoPanel>();

        // Buttons on the info panel start a randomly chosen bundled song through OpenSampleSong
        // rather than going through InfoPanelClick.
        infoPanel.onClickButton = OpenSampleSong;

        practicePanel.OnEvent = NotifyPracticeMode;

        // localList was created above, so when no file exists ReadLocalList writes that empty
        // dictionary as the file's first content.
        ReadLocalList();
    }

    /// <summary>
    /// Difficulty mode stored by InfoPanelClick and passed to practicePanel.Initialized.
    /// </summary>
    private int selectMode;

    public void Start()
    {
        // Starts with only the practice panel visible among the three sub-panels.
        gameObject.SetActive(true);
        practicePanel.gameObject.SetActive(true);
        infoPanel.gameObject.SetActive(false);
        resultPanel.gameObject.SetActive(false);
        if (AndroidApp.single)
        {
            AndroidApp.single.SetKeyboardIsListenOther(true);
        }



        var item = scrolView.GetComponent<RectTransform>();
        var itemHeight = item.rect.height;

        // Pads top and bottom equally with half of what remains after subtracting 226 from the
        // viewport height, e.g. an 826-unit viewport gives 300 on each side.
        content.padding.top = (int)((itemHeight - 226) / 2f);
        content.padding.bottom = (int)((itemHeight - 226) / 2f);

        content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, item.rect.height);
    }
    /// <summary>
    /// Plays one of three songs bundled under StreamingAssets/Music, chosen at random; Next(0, 3)
    /// returns 0, 1 or 2, so one of the three folder names is always set. The random value is also
    /// stored in nowIndex, and a placeholder MusicVO with id and name "0" initializes the practice
    /// panel before its json, image and mp3 are loaded with 1 as the second argument, where
    /// CallBackGetMusicConfig passes 2.
    /// </summary>
    public void OpenSampleSong(int[] a)
    {
        System.Random rd = new System.Random();
        int t = nowIndex=rd.Next(0, 3);
        MusicVO m1 = new MusicVO();
        m1.id = "0";
        m1.name = "0";
        m1.progress = 0;
        m1.isMusic = true;
        m1.inMusicList = true;
        LoadingScript.inst.Show();
        practicePanel.Initialized(m1, 1, 1);


            string str = "";
            if (t == 0)
            {
                str = "qingchun";
            }
            else if (t == 1)
            {
                str = "xingxing";
            }
            else if (t == 2)
            {
                str = "yazi";
            }
            string musicPath = Application.streamingAssetsPath + "/Music/" + str + "/" + "music" + ".mp3";
            string jsonPath = Application.streamingAssetsPath + "/Music/" + str + "/" + "json" + ".json";
            string imgPath = Application.streamingAssetsPath + "/Music/" + str + "/" + "img" + ".jpg";
            practicePanel.LoadConfig(jsonPath, 1, false);
            practicePanel.LoadNowScore(imgPath, 1, false);
            practicePanel.LoadMusic(musicPath, 1, false);
    }
    /// <summary>
    /// A value of -1 opens the practice page and returns before the mode is stored; 0 to 4 pop the
    /// back stack and record the name and progress of the cell at minIndex; any value other than -1
    /// is then kept as selectMode and StaticData.typeDifficulty.
    /// </summary>
    public void InfoPanelClick(int[] info)
    {
       
        Debug.LogError("!!!!!!!!!!!!");
        switch (info[0])
        {
            case -1:
                ShowPracticepage();
                return;
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                StaticData.PopBackStack();
                RequestMusicList(cellList[minIndex].info);
                break;
            default:
                break;
        }
        selectMode = info[0];
        StaticData.typeDifficulty = info[0];
        Debug.Log(StaticData.typeDifficulty);
    }

    /// <summary>
    /// Waits one frame so newly added cells have laid-out positions, then runs OnDragPanel with a
    /// dummy value to flag the cell nearest the center.
    /// </summary>
    public IEnumerator sortCell()
    {
        yield return 0;
        OnDragPanel(Vector2.zero);
    }
    public void SelectMusic()
    {
        Debug.Log("selectMusic");
        ShowMusicInfoPanel();
    }

    /// <summary>
    /// Catalog cell whose clicks go to OnClickCell; all the AddCell variants differ only in the
    /// callback given to Init, and index must equal the cell's position in cellList.
    /// </summary>
    public   void  AddCell(MusicVO info, int index, bool isSelectCell  = false)
    {
        MusicListCell tempCell = GlobalTool.LoadResource<MusicListCell>();
        tempCell.transform.SetParent(content.transform, false);
        tempCell.Init(info, index, OnClickCell);
        tempCell.SetIcon(0);
        cellList.Add(tempCell);
    }

    /// <summary>
    /// Return cell for catalog lists; once it is selected, a further click drops the last path
    /// segment.
    /// </summary>
    public void AddCell2(MusicVO info, int index, bool isSelectCell = false)
    {
        MusicListCell tempCell = GlobalTool.LoadResource<MusicListCell>();
        tempCell.transform.SetParent(content.transform, false);
        tempCell.Init(info, index, OnClickCellback);
        tempCell.SetIcon(0);
        cellList.Add(tempCell);
    }
    /// <summary>
    /// Cell for LoadConfig2 lists; a click on it while it is already selected does nothing.
    /// </summary>
    public void TextAddCell(MusicVO info, int index, bool isSelectCell = false)
    {
        MusicListCell tempCell = GlobalTool.LoadResource<MusicListCell>();
        tempCell.transform.SetParent(content.transform, false);
        tempCell.Init(info, index, TextOnClickCell);
        tempCell.SetIcon(0);
        cellList.Add(tempCell);
    }
    
    /// <summary>
    /// First click on an unselected cell scrolls it to the middle and selects it; this handler does
    /// nothing on later clicks.
    /// </summary>
    public void TextOnClickCell(object o)
    {
        MusicListCell tempCell = o as MusicListCell;
        Debug.Log(tempCell.index + ":" + cellList.Count);
        if (!tempCell.isSelect)
        {
            float v;
            // The last cell maps to 0; with a single cell, index 0 is also the last, so this
            // branch also keeps the division below from being 0 by 0.
            if (tempCell.index != cellList.Count - 1)
            {
                // Maps an index to a normalized vertical position with 1 at the top: with 5 cells,
                // index 2 gives 1 - 2/4 = 0.5.
                v = 1 - tempCell.index / (cellList.Count - 1f);
            }
            else
            {
                v = 0;
            }
            Debug.Log(v);
            // Stopping running coroutines keeps two MoveToMid loops from pulling against each
            // other; it also ends sortCell and SetNormalizedPosition if they are still waiting.
            StopAllCoroutines();
            StartCoroutine(MoveToMid(v));

            // Every flag is cleared so that only the clicked cell ends up selected.
            for (int i = 0; i < cellList.Count; i++)
            {
                cellList[i].isSelect = false;
            }
            tempCell.isSelect = true;
            nowIndex =minIndex = tempCell.index;
        }
    }

    /// <summary>
    /// Return cell handler for LoadConfig2 lists: the first click selects and centers it like any
    /// cell, and a click while selected trims the path.
    /// </summary>
    public void TextOnClickCell2(object o)
    {
        MusicListCell tempCell = o as MusicListCell;
        Debug.Log(tempCell.index + ":" + cellList.Count);
        if (!tempCell.isSelect)
        {
            float v;
            if (tempCell.index != cellList.Count - 1)
            {
                v = 1 - tempCell.index / (cellList.Count - 1f);
            }
            else
            {
                v = 0;
            }
            Debug.Log(v);
            StopAllCoroutines();
            StartCoroutine(MoveToMid(v));

            for (int i = 0; i < cellList.Count; i++)
            {
                cellList[i].isSelect = false;
            }
            tempCell.isSelect = true;
            nowIndex = minIndex = tempCell.index;
        }
        else
        {
            // Drops the last '|' segment of the path: 'a|b|c' becomes 'a|b'; a path with no '|' is
            // left unchanged.
            string[] temp = StaticData.selectMusic.Split('|');
            if (temp.Length > 1)
            {
                StaticData.selectMusic = temp[0];
                for (int i = 1; i < temp.Length - 1; i++)
                {
                    StaticData.selectMusic = StaticData.selectMusic + "|" + temp[i];
                }
            }
        }
    }

    /// <summary>
    /// Song cell handler: a click on the selected cell opens the info panel when the song is public
    /// (isMusic) or StaticData.readMusic is set, and otherwise shows a not-public hint whose single
    /// button hides it.
    /// </summary>
    public void MusicAddCellCallback(object o)
    {
        MusicListCell tempCell = o as MusicListCell;

        Debug.Log(tempCell.index + ":" + cellList.Count);
        if (!tempCell.isSelect)
        {
            float v;
            if (tempCell.index != cellList.Count - 1)
            {
                v = 1 - tempCell.index / (cellList.Count - 1f);
            }
            else
            {
                v = 0;
            }
            Debug.Log(v);
            StopAllCoroutines();
            StartCoroutine(MoveToMid(v));

            for (int i = 0; i < cellList.Count; i++)
            {
                cellList[i].isSelect = false;
            }
            tempCell.isSelect = true;
            nowIndex = minIndex = tempCell.index;
        }
        else
        {
            if (tempCell.isMusic)
            {
                SelectMusic(tempCell);
            }
            else if (StaticData.readMusic)
            {
                SelectMusic(tempCell);
            }
            else
            {
                UIManage.Single.hintPanel.ShowHint("该歌曲不公开", "该歌曲暂未公开", new[] { "确认" }, new EventTriggerListener.VoidDel[] { (s) => { UIManage.Single.hintPanel.HideHint(); } });
            }
        }
    }

    /// <summary>
    /// Return cell handler for song lists; a click on it while it is selected does nothing.
    /// </summary>
    public void MusicAddCellCallback2(object o)
    {
        MusicListCell tempCell = o as MusicListCell;
        Debug.Log(tempCell.index + ":" + cellList.Count);
        if (!tempCell.isSelect)
        {
            float v;
            if (tempCell.index != cellList.Count - 1)
            {
                v = 1 - tempCell.index / (cellList.Count - 1f);
            }
            else
            {
                v = 0;
            }
            Debug.Log(v);
            StopAllCoroutines();
            StartCoroutine(MoveToMid(v));

            for (int i = 0; i < cellList.Count; i++)
            {
                cellList[i].isSelect = false;
            }
            tempCell.isSelect = true;
            nowIndex = minIndex = tempCell.index;
        }
    }

    /// <summary>
    /// Return cell for LoadConfig2 lists, handled by TextOnClickCell2.
    /// </summary>
    public  void TextAddCell2(MusicVO info, int index, bool isSelectCell = false)
    {
        MusicListCell tempCell = GlobalTool.LoadResource<MusicListCell>();
        tempCell.transform.SetParent(content.transform, false);
        tempCell.Init(info, index,TextOnClickCell2);
        tempCell.SetIcon(0);
        cellList.Add(tempCell);
    }
    /// <summary>
    /// Song cell for LoadConfig3 lists, handled by MusicAddCellCallback.
    /// </summary>
    public void MusicAddCell(MusicVO info, int index, bool isSelectCell = false)
    {
        MusicListCell tempCell = GlobalTool.LoadResource<MusicListCell>();
        tempCell.transform.SetParent(content.transform, false);
        tempCell.Init(info, index, MusicAddCellCallback);
        tempCell.SetIcon(0);
        cellList.Add(tempCell);
    }

    /// <summary>
    /// Return cell for LoadConfig3 lists, handled by MusicAddCellCallback2.
    /// </summary>
    public void MusicAddCell2(MusicVO info, int index, bool isSelectCell = false)
    {
        MusicListCell tempCell = GlobalTool.LoadResource<MusicListCell>();
        tempCell.transform.SetParent(content.transform, false);
        tempCell.Init(info, index, MusicAddCellCallback2);
        tempCell.SetIcon(0);
        cellList.Add(tempCell);
    }

    /// <summary>
    /// Same behavior as TextOnClickCell2, attached to the return cell that AddCell2 creates.
    /// </summary>
    public void OnClickCellback(object o)
    {
        MusicListCell tempCell = o as MusicListCell;

        Debug.Log(tempCell.index + ":" + cellList.Count);
        if (!tempCell.isSelect)
        {
            float v;
            if (tempCell.index != cellList.Count - 1)
            {
                v = 1 - tempCell.index / (cellList.Count - 1f);
            }
            else
            {
                v = 0;
            }
            Debug.Log(v);
            StopAllCoroutines();
            StartCoroutine(MoveToMid(v));

            for (int i = 0; i < cellList.Count; i++)
            {
                cellList[i].isSelect = false;
            }
            tempCell.isSelect = true;
            nowIndex = minIndex = tempCell.index;
        }
        else
        {
            string[] temp = StaticData.selectMusic.Split('|');
            if (temp.Length > 1)
            {
                StaticData.selectMusic = temp[0];
                for (int i = 1; i < temp.Length -1; i++)
                {
                    StaticData.selectMusic = StaticData.selectMusic + "|" + temp[i];
                }
            }
        }
    }


    /// <summary>
    /// Recomputes the selection on every scroll: each cell's distance is the vertical world-space
    /// gap between the scroll view and the cell, the smallest becomes nowIndex and minIndex, and
    /// every cell receives its distance times offset through SetPosY.
    /// </summary>
    public   void OnDragPanel(Vector2 v2)
    {
        if (cellList.Count == 0)
            return;
        cellList[minIndex].isSelect = false;

        // Starting at 1000 means a cell is chosen only if it lies closer than that; otherwise
        // minIndex stays 0.
        min = 1000;

        minIndex = 0;

        for (int i = 0; i < cellList.Count; i++)
        {
            float off = Mathf.Abs(scrolView.transform.position.y - cellList[i].transform.position.y);
            // Strict less-than keeps the earlier cell when two are equally close.
            if (off < min)
            {
                min = off;
                nowIndex = minIndex = i;
            }


            cellList[i].SetPosY(off * offset);
        }

        cellList[minIndex].isSelect = true;
        
    }


    /// <summary>
    /// Handles AndroidApp events, which need at least two values: with info[0] equal to 0, info[1]
    /// of 3 moves to the next cell, 4 acts on the current one and 5 moves to the previous, with 3
    /// and 5 clamped to the list bounds. For every event the view then scrolls to nowIndex.
    /// </summary>
    public   void OnClickKeyAndDrum(params int[]  info)
    {
        Debug.Log("1111111111");
        if (info[0] == 0 && info[1] == 3)
        {
            nowIndex += 1;
            if(nowIndex > cellList.Count - 1)
            { 
            nowIndex = cellList.Count - 1;
            }
        }

        if (info[0] == 0 && info[1] == 4)
        {
            // For an ordinary cell, a catalog entry (not inMusicList) extends the path with its
            // id, while a song opens the info panel under the same public or readMusic rule as
            // MusicAddCellCallback.
            if (!cellList[nowIndex].isReturn) {
                if (!cellList[nowIndex].info.inMusicList) { 
                    StaticData.selectMusic = StaticData.selectMusic + "|" + cellList[nowIndex].id.ToString();
                }
                else if (cellList[nowIndex].isMusic)
                {
                    SelectMusic(cellList[nowIndex]);
                }
                else if (StaticData.readMusic)
                {
                    SelectMusic(cellList[nowIndex]);
                }
                else
                {
                    UIManage.Single.hintPanel.ShowHint("该歌曲不公开", "该歌曲暂未公开", new[] { "确认" }, new EventTriggerListener.VoidDel[] { (s) => { UIManage.Single.hintPanel.HideHint(); } });
                }
            }
            else
            {
                Debug.Log(nowIndex);
                // For a return cell, the last path segment is trimmed only when the cell is not
                // marked inMusicList.
                if (!cellList[nowIndex].info.inMusicList)
                {
                    string[] temp = StaticData.selectMusic.Split('|');
                    if (temp.Length > 1)
                    {
                        StaticData.selectMusic = temp[0];
                        for (int i = 1; i < temp.Length - 1; i++)
                        {
                            StaticData.selectMusic = StaticData.selectMusic + "|" + temp[i];
                        }
                    }
                }
            }
            
        }

        if (info[0] == 0 && info[1] == 5)
        {
            nowIndex -= 1;
            if (nowIndex <0)
            {
                nowIndex = 0;
            }
        }

        // Same index-to-position mapping as the click handlers.
        float v;
        if (nowIndex != cellList.Count - 1)
        {
            v = 1 - nowIndex / (cellList.Count - 1f);
        }
        else
        {
            v = 0;
        }
        StopAllCoroutines();
        StartCoroutine(MoveToMid(v));

        // Flags are only cleared here; once the view moves, the scroll event runs OnDragPanel,
        // which flags the cell nearest the center.
        for (int i = 0; i < cellList.Count; i++)
        {
            cellList[i].isSelect = false;
        }
        minIndex = nowIndex;
    }

    /// <summary>
    /// Catalog cell handler: a click on the already selected cell appends its id to the
    /// '|'-separated path in StaticData.selectMusic.
    /// </summary>
    public   void OnClickCell(object o)
    {
        MusicListCell tempCell = o as MusicListCell;

        Debug.Log(tempCell.index + ":" + cellList.Count);
        if (!tempCell.isSelect)
        {
            float v;
            if (tempCell.index != cellList.Count - 1)
            {
                v = 1 - tempCell.index /(cellList.Count -1f);
            }
            else
            {
                v = 0;
            }
            Debug.Log(v);
            StopAllCoroutines();
            StartCoroutine(MoveToMid(v));

            for (int i = 0; i < cellList.Count; i++)
            {
                cellList[i].isSelect = false;
            }
            tempCell.isSelect = true;
            nowIndex =minIndex =  tempCell.index;
        }
        else
        {
            StaticData.selectMusic = StaticData.selectMusic + "|" + tempCell.id.ToString();
        }
    }


    /// <summary>
    /// ShowMusicInfoPanel reads its progress from nowIndex, not from this cell; minIndex is set to
    /// the cell afterwards.
    /// </summary>
    public void SelectMusic(MusicListCell temp)
    {
        Debug.Log("selectMusic");
        ShowMusicInfoPanel();
        minIndex = temp.index;
    }

    /// <summary>
    /// Eases verticalNormalizedPosition by 20% of the remaining gap each frame until it is within
    /// 0.001 of the target: going from 1 to 0.5, the gap shrinks 0.5, 0.4, 0.32 and so on, taking
    /// about 28 frames.
    /// </summary>
    public  IEnumerator MoveToMid(float result)
    {
        Debug.Log(Mathf.Abs(result - scrolView.verticalNormalizedPosition) + "result" + result + "ver" + scrolView.verticalNormalizedPosition);
        while (Mathf.Abs(result - scrolView.verticalNormalizedPosition) > 0.001f)
        {
            scrolView.verticalNormalizedPosition = Mathf.Lerp(scrolView.verticalNormalizedPosition, result, 0.2f);
            yield return 0;
        }
    }

    /// <summary>
    /// Undoes what the loaders set up: ends AndroidApp's extra keyboard listening, detaches
    /// OnClickKeyAndDrum and stops scroll coroutines.
    /// </summary>
    public void OnDisable()
    {
        if (AndroidApp.single)
        {
            AndroidApp.single.SetKeyboardIsListenOther(false);
            AndroidApp.single.OnEvent = null;
        }

        StopAllCoroutines();
    }
    /// <summary>
    /// Rebuilds the list as catalog cells from Hashtables with catalogId, catalogName and
    /// catalogIsMusic, where 0 means not a song; old cells are destroyed and the list cleared first
    /// so the new indexes start at 0.
    /// </summary>
    public void LoadConfig(ArrayList array)
    {
        for (int i = 0; i < cellList.Count; i++)
        {
            Destroy(cellList[i].gameObject);
        }
        cellList.Clear();
        for (int i = 0; i < array.Count; i++)
        {
            Hashtable temp = array[i] as Hashtable;
            MusicVO mvo = new MusicVO();
            mvo.id = temp["catalogId"].ToString();
            mvo.name = temp["catalogName"].ToString();
            mvo.isMusic = (int.Parse(temp["catalogIsMusic"].ToString()).Equals(0)) ?false :true ;
            AddCell(mvo, i);
        }
        Debug.Log(StaticData.selectMusic);
        // A return cell is added only when a path exists; its id is the second-to-last segment, so
        // '0|12|34' gives 12, and paths with fewer than three segments give '0'.
        if(StaticData.selectMusic.Length > 0)
        {
            
            MusicVO mvo = new MusicVO();
            string[] temp = StaticData.selectMusic.Split('|');
            if (temp.Length > 2) {
                mvo.id = temp[temp.Length - 2];
            }
            else
            {
                mvo.id = 0.ToString();
            }
        mvo.name = "返回上一级";
        mvo.isReturn = true;
            AddCell2(mvo, array.Count, true);
        }
        minIndex = 0;
        // From here AndroidApp events drive the list, until OnDisable clears the handler.
        AndroidApp.single.SetKeyboardIsListenOther(true);
        AndroidApp.single.OnEvent = OnClickKeyAndDrum;
        // sortCell flags the centered cell after one frame, and SetNormalizedPosition jumps to the
        // top after three.
        StartCoroutine(sortCell());
        StartCoroutine(SetNormalizedPosition());
    }

    /// <summary>
    /// Waits three frames, then jumps the list to its top and stops every coroutine on this object,
    /// including any MoveToMid started meanwhile, so nothing pulls the view away again.
    /// </summary>
    private IEnumerator SetNormalizedPosition()
    {
        yield return 0;
        yield return 0;
        yield return 0;
        scrolView.verticalNormalizedPosition = 1;

        StopAllCoroutines();

    }

    /// <summary>
    /// Builds cells from nid and nname; unlike LoadConfig it always appends a return cell, whose id
    /// is the last path segment.
    /// </summary>
    public void LoadConfig2(ArrayList array)
    {
        for (int i = 0; i < cellList.Count; i++)
        {
            Destroy(cellList[i].gameObject);
        }
        cellList.Clear();

        for (int i = 0; i < array.Count; i++)
        {
            Hashtable temp = array[i] as Hashtable;

            MusicVO mvo = new MusicVO();
            mvo.id = temp["nid"].ToString();
            mvo.name = temp["nname"].ToString();
            TextAddCell(mvo, i);
        }
        MusicVO mvo2 = new MusicVO();
        string[] temp2 = StaticData.selectMusic.Split('|');
        mvo2.id = temp2[temp2.Length-1];
        mvo2.name = "返回上一级";
        mvo2.isReturn = true;
        TextAddCell2(mvo2, array.Count, true);

        minIndex = 0;
        AndroidApp.single.SetKeyboardIsListenOther(true);
        AndroidApp.single.OnEvent = OnClickKeyAndDrum;
        StartCoroutine(sortCell());
        StartCoroutine(SetNormalizedPosition());
    }

    /// <summary>
    /// Builds song cells from id, name, result (kept as progress) and isPublic, where "0" marks a
    /// song as not public, and mirrors each into musicList. Every cell here, including the trailing
    /// return cell, is marked inMusicList, which makes OnClickKeyAndDrum treat the cells as songs
    /// rather than catalog entries.
    /// </summary>
    public void LoadConfig3(ArrayList array)
    {
        for (int i = 0; i < cellList.Count; i++)
        {
            Destroy(cellList[i].gameObject);
        }
        cellList.Clear();
        musicList.Clear();

        for (int i = 0; i < array.Count; i++)
        {
            Hashtable temp = array[i] as Hashtable;

            MusicVO mvo = new MusicVO();
            mvo.id = temp["id"].ToString();
            mvo.name = temp["name"].ToString();
            // int.Parse throws if result is not an integer string.
            mvo.progress = int.Parse(temp["result"].ToString());
            if (temp["isPublic"].ToString().Equals("0")) {
                mvo.isMusic = false;
            }
            else
            {
                mvo.isMusic = true;
            }
            mvo.inMusicList = true;
            musicList.Add(mvo);


            MusicAddCell(mvo, i);
        }
        MusicVO mvo2 = new MusicVO();
        string[] temp2 = StaticData.selectMusic.Split('|');
        mvo2.id = temp2[temp2.Length - 1];
        mvo2.name = "返回上一级";
        mvo2.isReturn = true;
        mvo2.inMusicList = true;
        MusicAddCell2(mvo2, array.Count, true);

        minIndex = 0;
        AndroidApp.single.SetKeyboardIsListenOther(true);
        AndroidApp.single.OnEvent = OnClickKeyAndDrum;
        StartCoroutine(sortCell());
        StartCoroutine(SetNormalizedPosition());
    }

    /// <summary>
    /// Shows the practice page and pushes practicePanel.Break onto StaticData's back stack.
    /// </summary>
    public void ShowPanel()
    {
        ShowPracticepagePanel();
        StaticData.PushBackStack(practicePanel.Break);
    }
    
    /// <summary>
    /// The back button pops its stack entry before calling this.
    /// </summary>
    public void Break()
    {
        UIManage.Single.basePracticePanel.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Shows per-item results and hides the practice and info panels; unlike the overload that
    /// takes counts, this one pushes resultPanel.Break onto the back stack.
    /// </summary>
    public void ShowResult(MusicVO music, int[] result, bool isPass)
    {
        StaticData.PushBackStack(resultPanel.Break);
        gameObject.SetActive(true);
        resultPanel.ShowResult(music,result,isPass);
        practicePanel.gameObject.SetActive(false);
        infoPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Result variant that passes wrong, combo and score counts and adds no back stack entry.
    /// </summary>
    public void ShowResult(MusicVO music,int wrong,int combo,int sc, bool isPass)
    {
        gameObject.SetActive(true);
        resultPanel.ShowResult(music, wrong,combo,sc);
        practicePanel.gameObject.SetActive(false);
        infoPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Brings the practice page back from the result or info panel, unmuting music and restarting
    /// drum listening; unlike ShowPracticepage it keeps AndroidApp's extra keyboard listening and
    /// does not reset play progress.
    /// </summary>
    public void ShowPracticepagePanel()
    {
        gameObject.SetActive(true);

        //退出播放
        resultPanel.gameObject.SetActive(false);
        infoPanel.gameObject.SetActive(false);
        practicePanel.gameObject.SetActive(true);
        //鼓点监听
        MusicManage.Single.SetMute(false);
        practicePanel.drum.startListen();
        //开启按键
        for (int i = 0; i < L_BtnBox.Length; i++)
        {
            L_BtnBox[i].SetActive(true);
        }
        practicePanel.SetBtnBGIsFalse();
    }
    /// <summary>
    ///单曲
    /// </summary>
    public void ShowPracticepage()
    {
        // Opens the single-song practice page: it ends AndroidApp's extra keyboard listening and
        // resets play progress, but leaves the mute state as it is.
        AndroidApp.single.SetKeyboardIsListenOther(false);

        gameObject.SetActive(true);
        practicePanel.ResetPlayProgress();
        //退出播放
        resultPanel.gameObject.SetActive(false);
        infoPanel.gameObject.SetActive(false);
        practicePanel.gameObject.SetActive(true);
        //鼓点监听
        practicePanel.drum.startListen();
        //开启按键
        for (int i = 0; i < L_BtnBox.Length; i++)
        {
            L_BtnBox[i].SetActive(true);
        }
    }

    /// <summary>
    /// Pushes the info panel's Break onto the back stack and gives it the progress of the cell at
    /// nowIndex, or -1 when nowIndex is past the end of cellList.
    /// </summary>
    public void ShowMusicInfoPanel()
    {
        gameObject.SetActive(true);
        StaticData.PushBackStack(infoPanel.Break);
        //退出播放
        infoPanel.gameObject.SetActive(true);
        resultPanel.gameObject.SetActive(false);
        practicePanel.gameObject.SetActive(false);
        infoPanel.SetActive(nowIndex < cellList.Count ? cellList[nowIndex].info.progress : -1);
    }

    /// <summary>
    /// Replaces nowMusicConfig with a new dictionary holding only the song's name and progress.
    /// </summary>
    public void RequestMusicList(MusicVO music)
    {
        nowMusicConfig = new Dictionary<string, object>();
        nowMusicConfig.Add("name", music.name);
        nowMusicConfig.Add("progress", music.progress);
    }

    /// <summary>
    /// Starts a song from a Hashtable carrying difficulty, fileUrl, confUrl and picUrl: it
    /// initializes the practice panel with musicList[nowIndex] and selectMode, stores the
    /// difficulty on that MusicVO and loads the three files with 2 as the second argument. nowIndex
    /// must be below musicList.Count, so it cannot point at the trailing return cell.
    /// </summary>
    public void CallBackGetMusicConfig(Hashtable ht)
    {
        LoadingScript.inst.Show();
        practicePanel.Initialized(musicList[nowIndex], selectMode, int.Parse(ht["difficulty"].ToString()));
        
        string musicUrl = ht["fileUrl"].ToString();
        string jsonUrl = ht["confUrl"].ToString();
        string bgUrl = ht["picUrl"].ToString();

        musicList[nowIndex].difficulty = ht["difficulty"].ToString();
        practicePanel.LoadMusic(musicUrl,2,false);
        practicePanel.LoadConfig(jsonUrl, 2,false);
        practicePanel.LoadNowScore(bgUrl, 2,false);
    }

    /// <summary>
    /// Practice panel event: a value of 1 brings the practice panel to the front, and other values
    /// are ignored.
    /// </summary>
    private void NotifyPracticeMode(params int[] info)
    {
        if(info[0] == 1)
        {
            resultPanel.gameObject.SetActive(false);
            infoPanel.gameObject.SetActive(false);
            practicePanel.gameObject.SetActive(true);
        }
    }

    #region  文件操作
    /// <summary>
    /// Serializes localList to JSON and writes it to the file under persistentDataPath.
    /// </summary>
    private void WriteLocalList()
    {
        GlobalTool.WriteJsonFile(Application.persistentDataPath + CONFIG_PATH, JsonMini.Json.Serialize(localList));
    }

    /// <summary>
    /// When the file exists it is loaded through UIManage.WWWLoadFile and the WWW is disposed once
    /// read; localList becomes the deserialized object, or null if the JSON top level is not an
    /// object. Otherwise the current localList is written out to create the file.
    /// </summary>
    private void ReadLocalList()
    {
        if (GlobalTool.FileIsExist(Application.persistentDataPath + CONFIG_PATH,1))
        {
            UIManage.Single.WWWLoadFile(
                Application.persistentDataPath + CONFIG_PATH,
                (o) =>
                {
                    using (WWW www = o as WWW)
                    {
                        localList = JsonMini.Json.Deserialize(www.text) as Dictionary<string, object>;
                    }
                },
                1);
        }
        else
        {
            WriteLocalList();
        }

    }
    #endregion

}



/// <summary>
/// ScrollRect that runs OnDragEnd, when one is set, after the normal end-of-drag handling.
/// </summary>
public class ScoreView : ScrollRect
{
    public VoidDelegate OnDragEnd;

    public override  void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        if (OnDragEnd != null)
        {
            OnDragEnd();
        }

    }
}
