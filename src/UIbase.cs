/*
 * Panel base that keeps a popup's mask, its CanvasGroup and the EventSystem object, and ties
 * closing to StaticData's back stack. A HideView call that does not come from Escape pops the top
 * handler and calls it. When that handler is this panel's Break, control comes back with isEsc set
 * and reaches HideView2.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;

public partial class UIbase : MonoBehaviour {

    public enum type
    {
        normal,//一级界面
        popup,//弹窗
    }
    private type uiType;
    private CanvasGroup canvas;
    private GameObject EventSystem;
    private GameObject mask;
    private bool isEsc;
    /// <summary>
    /// Only 0 and 1 change the type; any other value keeps the previous one.
    /// </summary>
    public void SetType(int num)
    {
        switch (num)
        {
            case 0:
                uiType = type.normal;
                break;
            case 1:
                uiType = type.popup;
                break;
            default:
                break;
        }
    }
    public void BangdingMask(GameObject mask)
    {
        this.mask = mask;
        this.mask.SetActive(false);
    }
    public void AddGroup(GameObject obj)
    {
        EventSystem = obj;
        // Each call adds another CanvasGroup component, and only the latest one is kept in canvas.
        canvas = gameObject.AddComponent<CanvasGroup>();
    }
    private bool isShow;
    private void ShowPanel()
    {
        // While isShow is set, Break is not pushed again, which keeps the back stack free of
        // duplicate entries for this panel.
        if (isShow)
            return;
        StaticData.PushBackStack(Break);
    }
	//通过事件系统的esc事件调用，在界面中不需要用到返回功能的时候不需要重写方法
	public virtual void Break()
	{
        isEsc = true;
		HideView();
	}
	public virtual void HideView()
	{
	    if (!isEsc)
	    {
	        StaticData.PopBackStack()();
	        return;
	    }
	    HideView2();
	    isEsc = false;
    }

    private System.Action hideAction;
    private System.Action showAction;
    /// <summary>
    /// Each callback has a single slot, so a later call replaces the earlier action.
    /// </summary>
    public void HideViewCallback(System.Action temp)
    {
        hideAction = temp;
    }
    public void ShowViewCallback(System.Action temp)
    {
        showAction = temp;
    }

    void ShowComplete()
    {
        EventSystem.SetActive(true);
        canvas.interactable = true;
        if (showAction != null)
        {
            showAction();
        }
    }
    void EnableInput()
    {
        EventSystem.SetActive(true);
        canvas.interactable = true;
    }

    void HideComplete()
    {
        if (hideAction != null)
        {
            hideAction();
        }
        EventSystem.SetActive(true);
        // The object is only deactivated while isShow is false, so a panel flagged as shown stays
        // active.
        if (!isShow)
            gameObject.SetActive(false);
    }
}
