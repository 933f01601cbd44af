/*
 * A pad that passes itself to OnDown on press and to onUp on release, so the receiver can read
 * buttonIndex. Each press lights bg for 0.2 seconds, and a new press cancels the pending hide.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NoteBottomBtn : MonoBehaviour
{
    public ObjectDelegate OnDown;
    public ObjectDelegate onUp;

    public int buttonIndex;
    public GameObject bg;

    public GameObject btn;

    public GameObject gohit;

    public Animator Ani_Btn;//为A1 A2点击打击台创建变量

    // Use this for initialization
    void Start()
    {

        EventTriggerListener.Get(gameObject).onDown = OnPointerDown;
        EventTriggerListener.Get(gameObject).onUp = OnPointerUp;
    }

    public void OnPointerDown(GameObject g)
    {
        ShowHit();
        if (OnDown != null)
        {
            OnDown(this);
        }
    }

    //创建点击的方法
    public void PlayClickAnim()
    {
        if (Ani_Btn!=null)
        {
            Ani_Btn.SetTrigger("Click");
        }
    }

    private void OnPointerUp(GameObject g)
    {
        SetPre(false);
            if (onUp != null)
            {
                onUp(this);
            }
    }

    public void SetPower(int power)
    {
        
            // power is a MIDI velocity from 0 to 127 mapped to alpha, so the default 64 gives
            // about 0.5.
            bg.GetComponent<Image>().color = new Color(1, 1, 1, power / 127.0f);
        
    }

    public void SetPre(bool active)
    {
        if (bg)
        {
            bg.SetActive(active);
        }
    }
   
    
    /// <summary>
    /// true lights bg with no timer until SetPre(false) is called, and false uses the timed flash.
    /// </summary>
    public void ShowHit(bool active)
    {
        if (active)
        {
            StopAllCoroutines();
            SetPre(active);
        }
        else
        {
            ShowHit();
        }
    }
    public void ShowHit()
    {
        SetPre(true);
        StopAllCoroutines();
        StartCoroutine(laterHide());
    }

    IEnumerator laterHide()
    {
        yield return new WaitForSeconds(0.2f);
        SetPre(false);
    }

    /// <summary>
    /// With the hide coroutine stopped, bg keeps whatever state it had when the pad was disabled.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void ShowHitAnim()
    {
       
        
            gohit.gameObject.SetActive(true);
       
    }
}
