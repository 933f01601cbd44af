/*
 * Represents one second-level menu entry holding its name, position and a Hashtable of child data;
 * clicking it moves the base panel to the third level using that data.
 */
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class ItemTwoLevel : MonoBehaviour
{
    public int m_Index;
    public Text MusicName;
    public Button m_Btn;
    Hashtable m_Data;

    void Awake()
    {

    }

    public void OnClickTwoBtn()
    {
        UIManage.Single.basePracticePanel.TwoPanelToThreePanel();
        // The index is stored before the refresh because ItemThreeLevel.Reset reads
        // StaticData.twolevelIndex to build local file paths.
        StaticData.twolevelIndex = m_Index.ToString();
        UIManage.Single.basePracticePanel.RefreshThreeLevelDir(m_Data);
    }

    void Update()
    {

    }
    public void Reset(string name, int num, Hashtable ht)
    {
        m_Index = num;
        MusicName.text = name;
        m_Data = ht;
        m_Btn.onClick.AddListener(OnClickTwoBtn);
    }
}
