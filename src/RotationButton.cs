/*
 * Dial control: a press on the UIPolygon starts a coroutine. While the mouse button stays down,
 * the coroutine turns Bg by the frame-to-frame change in the pointer's angle and passes that
 * change to OnChangeButton.
 */
using UnityEngine;
using System.Collections;

public class RotationButton : MonoBehaviour
{
    public FloatDelegate OnChangeButton;
    /// <summary>
    /// 按钮之心
    /// </summary>
    public Transform point;
    /// <summary>
    /// 中心的图片
    /// </summary>
    public Transform Bg;

    /// <summary>
    /// 只点击一次
    /// </summary>
    bool isOnClick=false;
    private void Awake()
    {
        isOnClick = false;
        GetComponent<UIPolygon>().OnPress = OnClickButton;
    }

    void OnClickButton()
    {
        // OnPress can arrive on many raycasts during one press; isOnClick lets only one JudgeMove
        // run at a time.
        if (!isOnClick && Input.GetMouseButton(0))
        {
            StartCoroutine(JudgeMove());
        }
    }

    IEnumerator JudgeMove()
    {
        //只点击一次
        isOnClick = true;
        //计算第一次的差值，如果没有这一步第一次的增量会很大
        point.LookAt(Input.mousePosition);
        Vector3 deltaAnlge = point.rotation.eulerAngles;
        float angle = 0;
        yield return 0;
        while (Input.GetMouseButton(0))
        {
            point.LookAt(Input.mousePosition);

            //计算旋转角度
            angle = deltaAnlge.x - point.rotation.eulerAngles.x;

            //保存上一次旋转后的角度
            deltaAnlge = point.rotation.eulerAngles;


            //旋转角度是负值的时候旋转值要相反
            if (deltaAnlge.y < 100)
            {
                angle = -angle;
            }
            Bg.Rotate(Vector3.back, angle);
            if (OnChangeButton != null)
            {
                OnChangeButton(angle);
            }
            // Yielding 0 waits one frame between samples.
            yield return 0;
        }
        //如果手机松开停止旋转
        isOnClick = false;
    }
}
