/*
 * A list row for one song: Init copies id, flags and name from the MusicVO, hooks the button to
 * pass this cell to the given callback, and shows the medal for the song's progress. Setting
 * isSelect also toggles the highlight image, and SetPosY shifts the first child sideways from the
 * row.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MusicListCell : MonoBehaviour
{
    public bool isselect;

    public Text musicName;

    public GameObject imagePer;

    public GameObject imageNormal;

    public MusicVO info;

    public Button btnCell;

    public IntArrayDelegate OnClick;

    public float offsetY;

    public int index;

    private Transform childTran;

    public bool isMusic;
    public string id;

    public GameObject coppericon;
    public GameObject silvericon;
    public GameObject glodicon;
    public GameObject diamondicon;
    public bool isReturn;
    public bool isSelect
    {
        get { return isselect; }
        set
        {
            isselect = value;
            imagePer.SetActive(value);
        }
    }

    public void Init(MusicVO music, int index, ObjectDelegate Onclick)
    {
        id = music.id;
        isMusic = music.isMusic;
        isSelect = false;
        isReturn = music.isReturn;
        btnCell.onClick.AddListener(delegate ()
        {
            Onclick(this);
        });
        childTran = this.transform.GetChild(0);
        childTran.position = this.transform.position;
        musicName.text = music.name;
        info = music;
        this.index = index;
        SetIcon(music.progress);
    }

    /// <summary>
    /// Resets the child to the row's position first and then moves it by i along x, so repeated
    /// calls do not add up.
    /// </summary>
    public void SetPosY(float i)
    {
        this.offsetY = i;
        childTran.position = this.transform.position;
        childTran.position += new Vector3(i, 0, 0);
    }

    /// <summary>
    /// Progress 1 to 4 shows exactly one medal; any other value hides all four.
    /// </summary>
    public void SetIcon(int i)
    {
        coppericon.SetActive(i == 1);
        silvericon.SetActive(i == 2);
        glodicon.SetActive(i == 3);
        diamondicon.SetActive(i == 4);
    }
}
