/*
 * A falling note that keeps its spawn position and start time; the panel lowers it each frame by
 * an offset from that origin and later destroys it after showing its hit image.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    public GameObject HitImage;
    public float StartTime;
    public Vector3 origan;
    public bool isPlay;
    // Use this for initialization
    void Start()
    {
        HitImage.SetActive(false);
    }
    /// <summary>
    /// 设置第一个开始的坐标以及开始的时间
    /// </summary>
    public void SetStart(Vector3 pos, float time,int index)
    {
        transform.localPosition = pos;
        origan = pos;
        StartTime = time;
        isPlay = false;
        // index picks which lane image is shown and must be within goImage.
        goImage[index].SetActive(true);
    }

    private void ShowHit()
    {
        HitImage.SetActive(true);
    }

    public void DestroyGameObj(float i)
    {
        ShowHit();
        DestroyObject(gameObject, i);
    }

    /// <summary>
    /// 设置y相对于初始坐标下滑多少
    /// </summary>
    /// <param name="y"></param>
    public void SetPosition(float y)
    {
        transform.localPosition = origan - new Vector3(0, y, 0);
    }

    public GameObject[] goImage;
}
