/*
 * Showing and hiding a panel: a popup shows its mask and fades in or out with input held off.
 */
using DG.Tweening;

public partial class UIbase
{
    public void ShowView()
    {
        ShowPanel();
        isShow = true;
        gameObject.SetActive(true);
        if (uiType != type.popup)
        {
            return;
        }
        mask.SetActive(true);
        EventSystem.SetActive(false);
        canvas.interactable = false;
        canvas.alpha = 0;
        canvas.DOFade(1, 0.3f).OnComplete(ShowComplete);
    }

    public void HideView2()
    {
        isShow = false;
        if (uiType != type.popup)
        {
            gameObject.SetActive(false);
            return;
        }
        mask.SetActive(false);
        EventSystem.SetActive(false);
        canvas.interactable = false;
        canvas.DOFade(0, 0.3f).OnComplete(HideComplete);
    }
}
