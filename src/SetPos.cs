/*
 * Lets a user lay out a score grid over an image: the panel is moved vertically to a row, beat
 * markers copied from lineX are added and slid horizontally within that row, and confirming the
 * row drops a divider copied from lineY and moves on down. nowState switches between step 0, where
 * dragging moves the panel together with the current row's markers, and step 1, where dragging
 * moves only the selected marker. Finished rows are kept in allLineX with matching dividers in
 * listlineY, and SaveData turns them into posy/posx strings under nowMusic's config key. Start
 * wires all handlers and then calls Init, which creates the lists the handlers use.
 */
using DG.Tweening;
using JsonMini;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetPos : MonoBehaviour
{
    public GameObject lineX;
    public GameObject lineY;
    public GameObject setPanel;
    public GameObject step1;
    public GameObject step2;
    public GameObject btnUp;
    public GameObject btnDown;
    public Button btnSave;
    public Button btnAdd;
    public Button btnMinus;
    public GameObject btnleft;
    public GameObject btnright;
    public Button btnOK;
    public Button btnBreak;
    /// <summary>
    /// The selected marker, moved by the left/right buttons and by drags in step 1; it is the last
    /// one added or, after a removal, the new last one.
    /// </summary>
    private RectTransform nowLineX;

    /// <summary>
    /// Created empty by Init; SaveData writes only its config key.
    /// </summary>
    public Dictionary<string, object> nowMusic;

    //画线状态
    int nowState;
    /// <summary>
    /// The panel's own RectTransform; its y is the y of the row being edited.
    /// </summary>
    RectTransform rectTran;
    //X线配置
    List<RectTransform> listlineX;
    //整体坐标配置
    List<List<RectTransform>> allLineX;
    /// <summary>
    /// Kept equal to listlineX.Count and used as the 1-based position of its last marker.
    /// </summary>
    int xIndex;
    //Y线配置
    List<RectTransform> listlineY;
    /// <summary>
    /// Kept equal to listlineY.Count, the number of finished rows.
    /// </summary>
    int yIndex;

    /// <summary>
    /// Element type of MusicScore.config.
    /// </summary>
    public struct noteinfo
    {
        public float posy;
        public string posx;
    }
    void Start()
    {
        rectTran = GetComponent<RectTransform>();
        // InvokeRepeating calls the named method at once and then every 0.1 s until release, so
        // holding for one second moves about ten units; the strings must match the public method
        // names below.
        EventTriggerListener.Get(btnUp).onDown = delegate (GameObject g)
        {
            InvokeRepeating("SetPanelMoveUp", 0, 0.1f);
        };
        EventTriggerListener.Get(btnUp).onUp = delegate (GameObject g)
        {
            CancelInvoke("SetPanelMoveUp");
        };
        EventTriggerListener.Get(btnDown).onDown = delegate (GameObject g)
        {
            InvokeRepeating("SetPanelMoveDown", 0, 0.1f);
        };
        EventTriggerListener.Get(btnDown).onUp = delegate (GameObject g)
        {
            CancelInvoke("SetPanelMoveDown");
        };

        EventTriggerListener.Get(btnleft).onDown = delegate (GameObject g)
        {
            InvokeRepeating("SetLineXMoveLeft", 0, 0.1f);
        };
        EventTriggerListener.Get(btnleft).onUp = delegate (GameObject g)
        {
            CancelInvoke("SetLineXMoveLeft");
        };
        EventTriggerListener.Get(btnright).onDown = delegate (GameObject g)
        {
            InvokeRepeating("SetLineXMoveRight", 0, 0.1f);
        };
        EventTriggerListener.Get(btnright).onUp = delegate (GameObject g)
        {
            CancelInvoke("SetLineXMoveRight");
        };
        EventTriggerListener.Get(setPanel).onDragPoint = delegate (PointerEventData p)
        {
            if (nowState == 0)
            {
                // Markers are parented to the panel's parent, not the panel, so they are moved to
                // the panel's new y explicitly while keeping their own x.
                SetAnchoredPos(rectTran, rectTran.anchoredPosition.x, rectTran.anchoredPosition.y + p.delta.y);
                if (listlineX.Count > 0)
                {
                    for (int i = 0; i < listlineX.Count; i++)
                    {
                        RectTransform r = listlineX[i];
                        SetAnchoredPos(r, r.anchoredPosition.x, rectTran.anchoredPosition.y);
                    }
                }
            }
            else if (nowLineX)
            {
                SetAnchoredPos(nowLineX, nowLineX.anchoredPosition.x + p.delta.x, nowLineX.anchoredPosition.y);
            }
        };
        btnOK.onClick.AddListener(delegate ()
        {
            if (nowState == 0)
            {
                nowState++;
                step1.SetActive(false);
                step2.SetActive(true);
            }
            else if (nowState == 1 && listlineX.Count > 1)
            {
                nowState = 0;
                step1.SetActive(true);
                step2.SetActive(false);
                // The divider is placed at the current row's y, then the panel drops 220 units to
                // start the next row.
                allLineX.Add(listlineX);
                AddLineY();
                SetAnchoredPos(rectTran, rectTran.anchoredPosition.x, rectTran.anchoredPosition.y - 220f);
                // A new list is created rather than cleared because allLineX keeps a reference to
                // the old one.
                listlineX = new List<RectTransform>();
                xIndex = 0;
                nowLineX = null;
            }
        });

        btnBreak.onClick.AddListener(delegate ()
        {
            if (nowState == 0)
            {
                // Reopens the last finished row: unconfirmed markers are destroyed, the panel
                // returns to that row's divider y with x reset to 0, the row's markers become the
                // editing list again, its divider is removed and its last marker is selected.
                if (yIndex > 0)
                {
                    ClearAllListX();
                    SetAnchoredPos(rectTran, 0, listlineY[yIndex - 1].anchoredPosition.y);
                    listlineX = allLineX[yIndex - 1];
                    allLineX.RemoveAt(yIndex - 1);
                    Destroy(listlineY[yIndex - 1].gameObject);
                    listlineY.RemoveAt(yIndex - 1);
                    yIndex--;
                    xIndex = listlineX.Count;
                    // A restored row holds at least two markers, since the OK handler only stores
                    // rows with more than one.
                    nowLineX = listlineX[xIndex - 1];
                    nowState = 1;
                    step1.SetActive(false);
                    step2.SetActive(true);
                }
            }
            else if (nowState == 1)
            {
                // Going back from step 1 keeps the row's markers in place.
                nowState--;
                step1.SetActive(true);
                step2.SetActive(false);
            }
        });

        btnAdd.onClick.AddListener(delegate ()
        {
            AddLineX();
        });
        btnMinus.onClick.AddListener(delegate ()
        {
            if (listlineX.Count > 0)
            {
                MinusLineX();
            }
        });
        btnSave.onClick.AddListener(delegate ()
        {
            SaveData();
        });
        Init();
    }
    /// <summary>
    /// 面板向上移动1
    /// </summary>
    public void SetPanelMoveUp()
    {
        SetAnchoredPos(rectTran, rectTran.anchoredPosition.x, rectTran.anchoredPosition.y + 1);
    }
    /// <summary>
    /// 面板向下移动1
    /// </summary>
    public void SetPanelMoveDown()
    {
        SetAnchoredPos(rectTran, rectTran.anchoredPosition.x, rectTran.anchoredPosition.y - 1);
    }
    /// <summary>
    /// 节点线向左移动1
    /// </summary>
    public void SetLineXMoveLeft()
    {
        if (nowLineX)
        {
            SetAnchoredPos(nowLineX, nowLineX.anchoredPosition.x - 1, nowLineX.anchoredPosition.y);
        }
    }
    /// <summary>
    /// 节点线向右移动1
    /// </summary>
    public void SetLineXMoveRight()
    {
        if (nowLineX)
        {
            SetAnchoredPos(nowLineX, nowLineX.anchoredPosition.x + 1, nowLineX.anchoredPosition.y);
        }
    }

    /// <summary>
    /// 设置位置
    /// </summary>
    /// <param name="tran"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void SetAnchoredPos(RectTransform tran, float x, float y)
    {
        tran.anchoredPosition = new Vector2(x, y);
    }

    #region 初始化数据

    /// <summary>
    /// 配置数据
    /// </summary>
    public struct MusicScore
    {
        /// <summary>
        /// 拍子
        /// </summary>
        public int pai;
        /// <summary>
        /// 节拍
        /// </summary>
        public int note;
        /// <summary>
        /// 小节
        /// </summary>
        public int meter;
        public int delaytime;
        public List<noteinfo> config;//每节拍的值
        public string image;
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    public void Init()
    {
        nowState = 0;
        listlineX = new List<RectTransform>();
        nowMusic = new Dictionary<string, object>();
        listlineY = new List<RectTransform>();
        allLineX = new List<List<RectTransform>>();
        xIndex = 0;
        yIndex = 0;
    }

    #endregion
    /// <summary>
    /// 保存配置
    /// </summary>
    public void SaveData()
    {
        // Each finished row becomes a dictionary with posy from its divider's y and posx listing
        // consecutive marker pairs; the result is only logged as JSON.
        List<Dictionary<string, string>> tempList = new List<Dictionary<string, string>>();
        for (int i = 0; i < allLineX.Count; i++)
        {
            Dictionary<string, string> row = new Dictionary<string, string>();
            row.Add("posy", listlineY[i].anchoredPosition.y.ToString());
            // Markers at x 10, 40 and 90 give "10|40,40|90", each inner x appearing as the end of
            // one pair and the start of the next.
            string temp = allLineX[i][0].anchoredPosition.x + "|" + allLineX[i][1].anchoredPosition.x;
            for (int j = 1; j < allLineX[i].Count - 1; j++)
            {
                temp += "," + allLineX[i][j].anchoredPosition.x + "|" + allLineX[i][j + 1].anchoredPosition.x;
            }
            row.Add("posx", temp);
            tempList.Add(row);
        }
        nowMusic["config"] = tempList;
        Debug.Log(Json.Serialize(nowMusic));
    }


    /// <summary>
    /// 添加节拍横线
    /// </summary>
    public void AddLineX()
    {
        GameObject g = Instantiate(lineX);
        g.SetActive(true);
        // Parented to the panel's parent with local layout kept, so the marker does not follow the
        // panel on its own.
        g.transform.SetParent(transform.parent, false);
        RectTransform rectLine = g.GetComponent<RectTransform>();
        if (nowLineX != null)
        {
            // A new marker starts 10 units right of the selected one, or at x 10 when none is
            // selected, always at the panel's y.
            SetAnchoredPos(rectLine, nowLineX.anchoredPosition.x + 10, rectTran.anchoredPosition.y);
        }
        else
        {
            SetAnchoredPos(rectLine, 10, rectTran.anchoredPosition.y);
        }
        listlineX.Add(rectLine);
        xIndex++;
        nowLineX = rectLine;
    }
    /// <summary>
    /// 删除节拍横线
    /// </summary>
    public void MinusLineX()
    {
        // The selected marker is always the last in the list, which is why index xIndex - 1 is
        // removed.
        Destroy(nowLineX.gameObject);
        listlineX.RemoveAt(xIndex - 1);
        xIndex--;
        if (listlineX.Count > 0)
        {
            // The new last marker becomes the selection.
            nowLineX = listlineX[xIndex - 1].GetComponent<RectTransform>();
        }
    }
    /// <summary>
    /// 清除所有横线
    /// </summary>
    public void ClearAllListX()
    {
        // Only destroys the markers and empties the list; the break handler resets xIndex and
        // nowLineX afterwards.
        for (int i = 0; i < listlineX.Count; i++)
        {
            Destroy(listlineX[i].gameObject);
        }
        listlineX.Clear();
    }
    /// <summary>
    /// 添加小节间隔
    /// </summary>
    public void AddLineY()
    {
        GameObject g = Instantiate(lineY);
        g.SetActive(true);
        g.transform.SetParent(transform.parent, false);
        RectTransform rectLine = g.GetComponent<RectTransform>();
        // The divider sits at x 0 and the panel's current y, which SaveData later reads back as
        // the row's posy.
        SetAnchoredPos(rectLine, 0, rectTran.anchoredPosition.y);
        listlineY.Add(rectLine);
        yIndex++;
    }
}
