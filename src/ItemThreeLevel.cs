/*
 * Shows one music entry in a third-level list and lets the user either download its files or open
 * it for practice. Reset must run first: it stores the remote URLs, builds local paths from the
 * current StaticData.onelevelIndex and twolevelIndex, and switches between the download and insert
 * buttons depending on whether the files already exist. The click handlers wired in Awake pass the
 * stored URLs or local paths to the practice panel's loaders and write the entry's name, index and
 * id into shared StaticData fields first.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ItemThreeLevel : MonoBehaviour
{
    public int index;
    public int MusicID;
    public Text MusicNameTxt;
    public GameObject MusicLevelObj;
    public Button DownLoadBtn;
    public Button InsertBtn;
    /// <summary>
    /// 音理图片，Music文件下载的URL
    /// </summary>
    string DownLoadMusicPngUrl;
    string DownLoadMusicMp3Url;
    string DownLoadMusicJsonUrl;

    /// <summary>
    /// Local paths are set by Reset and stay null until it runs.
    /// </summary>
    string localPicUrl;
    string localJsonUrl;
    string localMusicUrlMp3;
    string localMusicUrlWav;

    void Awake()
    {
        DownLoadBtn.onClick.AddListener(() =>
        {
            LoadingScript.inst.Show();
            // Records which row started the download so the base practice panel can tell which
            // item the download belongs to.
            UIManage.Single.basePracticePanel.DownLoaditem = index;
            StaticData.ThreelevelName = MusicNameTxt.text;
            StaticData.MusicID = MusicID;
            //下载歌曲
            UIManage.Single.PracticePanel.practicePanel.LoadNowScore(DownLoadMusicPngUrl,2,true);
            UIManage.Single.PracticePanel.practicePanel.LoadMusic(DownLoadMusicMp3Url,2,true);
            UIManage.Single.PracticePanel.practicePanel.LoadConfig(DownLoadMusicJsonUrl,2,true);
        });
        InsertBtn.onClick.AddListener(() =>
        {
            StaticData.ThreelevelName = MusicNameTxt.text;
            StaticData.threelevelIndex = index.ToString();
            StaticData.MusicID = MusicID;
            // Audio may be either .wav or .mp3, so one of them is enough, but the .png and .json
            // must both exist. For example, only .mp3, .png and .json present passes; .mp3 and
            // .png without .json shows the popup and stops.
            if((!GlobalTool.FileIsExist(localMusicUrlWav, 1)
                && !GlobalTool.FileIsExist(localMusicUrlMp3, 1))
                || !GlobalTool.FileIsExist(localPicUrl, 1)
                || !GlobalTool.FileIsExist(localJsonUrl, 1))
            {
                UIManage.Single.popupCommonality.ShowView("本地文件丢失！\n请点击下载来获取完整的文件!", null);
                return;
            }
            MidiInputNum.type = EMidiType.E14;
            MusicVO vo = new MusicVO();
            vo.id = index.ToString();
            vo.name = StaticData.ThreelevelName;
            vo.progress = 0;
            vo.isMusic = true;
            vo.inMusicList = true;
            LoadingScript.inst.Show();
            // The panel is initialised with the new MusicVO before any score, config or music load
            // is started on it.
            UIManage.Single.PracticePanel.practicePanel.Initialized(vo, 1, 1);
            UIManage.Single.PracticePanel.practicePanel.LoadNowScore(localPicUrl, 1,false);
            UIManage.Single.PracticePanel.practicePanel.LoadConfig(localJsonUrl, 1,false);
            // When both audio files exist, the .mp3 is loaded and the .wav is ignored.
            if (GlobalTool.FileIsExist(localMusicUrlMp3, 1))
            {
                UIManage.Single.PracticePanel.practicePanel.LoadMusic(localMusicUrlMp3, 1, false);
            }
            else
            {
                UIManage.Single.PracticePanel.practicePanel.LoadMusic(localMusicUrlWav, 1, false);
            }
            UIManage.Single.basePracticePanel.gameObject.SetActive(false);
            UIManage.Single.PracticePanel.ShowPanel();
        });
    }

    public void Reset(int musicid,string name, int level,int num, string pngurl,string mp3url,string jsonurl)
    {
        MusicID = musicid;
        index = num;
        MusicNameTxt.text = name;
        // Level picks a child of MusicLevelObj by position and only switches that child on; the
        // other children keep their current active state.
        MusicLevelObj.transform.GetChild(level).gameObject.SetActive(true);

        DownLoadMusicPngUrl = pngurl;
        DownLoadMusicMp3Url = mp3url;
        DownLoadMusicJsonUrl = jsonurl;

        // With onelevelIndex "1", twolevelIndex "3" and MusicID 42, this gives persistentDataPath
        // + "/1/3/42.png".
        localPicUrl = Application.persistentDataPath + "/" + StaticData.onelevelIndex + "/" + StaticData.twolevelIndex + "/" + MusicID + ".png";
        localJsonUrl = Application.persistentDataPath + "/" + StaticData.onelevelIndex + "/" + StaticData.twolevelIndex + "/" + MusicID + ".json";
        localMusicUrlMp3 = Application.persistentDataPath + "/" + StaticData.onelevelIndex + "/" + StaticData.twolevelIndex + "/" + MusicID + ".mp3";
        localMusicUrlWav = Application.persistentDataPath + "/" + StaticData.onelevelIndex + "/" + StaticData.twolevelIndex + "/" + MusicID + ".wav";

        // This is the same completeness test the insert button repeats at click time.
        if ((!GlobalTool.FileIsExist(localMusicUrlWav, 1) 
            && !GlobalTool.FileIsExist(localMusicUrlMp3, 1))
            || !GlobalTool.FileIsExist(localPicUrl, 1)
            || !GlobalTool.FileIsExist(localJsonUrl, 1))
        {
            DownLoadBtn.enabled = true;
            DownLoadBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            InsertBtn.gameObject.SetActive(false);
        }
        else
        {
            // Once all files are present, download is disabled and greyed out, and only insert is
            // shown.
            DownLoadBtn.enabled = false;
            DownLoadBtn.GetComponent<Image>().color = new Color(0.25f, 0.25f, 0.25f, 1);
            InsertBtn.gameObject.SetActive(true);
        }
    }
}
