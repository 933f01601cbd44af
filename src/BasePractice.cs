/*
 * The song library: the server's menu, its categories, then their songs. Each level's box holds
 * the item template as its first child; the listed items follow it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BasePractice : MonoBehaviour
{
    public GameObject OneLevelDirBox;
    public GameObject TwoLevelDirBox;
    public GameObject ThreeLevelDirBox;
    public Button btnBreak;
    /// <summary>
    /// Position of the song being downloaded in the level three list.
    /// </summary>
    public int DownLoaditem;

    private void Awake()
    {
        OneLevelDirBox.transform.GetChild(0).gameObject.SetActive(false);
        TwoLevelDirBox.transform.GetChild(0).gameObject.SetActive(false);
        ThreeLevelDirBox.transform.GetChild(0).gameObject.SetActive(false);
        btnBreak.onClick.AddListener(() => { StaticData.PopBackStack(); Break(); });
    }

    public void ShowBasePracticePanel()
    {
        StaticData.PushBackStack(Break);
        ShowLevel(OneLevelDirBox);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Lists the menu; a click on an entry lists its categories.
    /// </summary>
    public void InitOneLevelDirState()
    {
        ArrayList menu = StaticData.hashtable["menu"] as ArrayList;
        ClearItems(OneLevelDirBox);
        for (int i = 0; i < menu.Count; i++)
        {
            Hashtable entry = menu[i] as Hashtable;
            int index = i;
            GameObject item = AddItem(OneLevelDirBox, entry["name"].ToString());
            item.transform.GetChild(0).GetComponent<Text>().text = entry["name"].ToString();
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                StaticData.onelevelIndex = index.ToString();
                RefreshTwoLevelDir(entry["category"] as ArrayList);
            });
        }
    }

    void RefreshTwoLevelDir(ArrayList categories)
    {
        ClearItems(TwoLevelDirBox);
        for (int i = 0; i < categories.Count; i++)
        {
            Hashtable category = categories[i] as Hashtable;
            AddItem(TwoLevelDirBox, category["name"].ToString()).GetComponent<ItemTwoLevel>().Reset(category["name"].ToString(), i, category);
        }
        ShowLevel(TwoLevelDirBox);
    }

    public void TwoPanelToThreePanel()
    {
        ShowLevel(ThreeLevelDirBox);
    }

    public void RefreshThreeLevelDir(Hashtable category)
    {
        ArrayList music = category["music"] as ArrayList;
        ClearItems(ThreeLevelDirBox);
        for (int i = 0; i < music.Count; i++)
        {
            Hashtable song = music[i] as Hashtable;
            AddItem(ThreeLevelDirBox, song["name"].ToString()).GetComponent<ItemThreeLevel>().Reset(
                int.Parse(song["id"].ToString()), song["name"].ToString(), int.Parse(song["difficult"].ToString()), i,
                song["picUrl"].ToString(), song["fileUrl"].ToString(), song["confUrl"].ToString());
        }
    }

    public void Break()
    {
        UIManage.Single.homePanel.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    void ShowLevel(GameObject box)
    {
        OneLevelDirBox.SetActive(box == OneLevelDirBox);
        TwoLevelDirBox.SetActive(box == TwoLevelDirBox);
        ThreeLevelDirBox.SetActive(box == ThreeLevelDirBox);
    }

    /// <summary>
    /// A copy of the box's template, named after its entry, placed after the last item.
    /// </summary>
    GameObject AddItem(GameObject box, string name)
    {
        GameObject item = Instantiate(box.transform.GetChild(0).gameObject);
        item.name = name;
        item.SetActive(true);
        item.transform.SetParent(box.transform, false);
        return item;
    }

    void ClearItems(GameObject box)
    {
        for (int i = box.transform.childCount - 1; i > 0; i--)
        {
            Destroy(box.transform.GetChild(i).gameObject);
        }
    }
}
