/*
 * Posts requests to a fixed base address and routes the JSON reply. SendMsg prefixes url and runs
 * POST as a coroutine. POST sends the text in a form field named data and shows network errors in
 * the hint panel. It then reads the reply's success field: 0 or an unparsable reply ends quietly,
 * 2 deletes the stored login keys, and anything else goes to the callback. PushMessage sends a
 * fixed notification to the alias stored under pushId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 此功能在投放服务器运行
/// </summary>
public class HttpService : MonoBehaviour
{
    private GameObject eventSystem;
    public string url = "http://127.0.0.1/drum/";
    public string pushUrl = "http://203.0.113.10:8080/ARVRManage/FileController/jpushSendUser";

    void Start()
    {
        eventSystem = GameObject.Find("EventSystem");
    }

    /// <summary>
    /// 客户端发送请求
    /// </summary>
    /// <param name="url">发送的路径</param>
    /// <param name="post">请求文本</param>
    /// <param name="call">接收到返回数据后的回调函数<param>
    public void SendMsg(string url, string post, Callback call)
    {
        StartCoroutine(POST(this.url + url, post, call));
    }

    /// <summary>
    /// 发送请求代码
    /// </summary>
    /// <param name="url"></param>
    /// <param name="post"></param> 
    /// <param name="call">接收到返回数据后的回调函数</param>
    /// <returns></returns>
    private IEnumerator POST(string url, string post, Callback call)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", post);
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error != null)
        {
            Debug.Log("error is :" + www.error);
            // The hint is shown with an empty button list, so it has no button of its own to close
            // it.
            UIManage.Single.hintPanel.ShowHint("请求失败", www.error, new string[0]);
        }
        else
        {
            //接收到的json数据
            Dictionary<string, object> obj = JsonMini.Json.Deserialize(www.text) as Dictionary<string, object>;

            if (obj == null || (string)obj["success"] == "0")
            {
                yield break;
            }
            else if ((string)obj["success"] == "2")
            {
                // Status 2 clears every saved account value and does not invoke the callback.
                PlayerPrefs.DeleteKey("userId");
                PlayerPrefs.DeleteKey("nickname");
                PlayerPrefs.DeleteKey("userIntroduction");
                PlayerPrefs.DeleteKey("headPortrait");
                PlayerPrefs.DeleteKey("score");
                PlayerPrefs.DeleteKey("userName");
                PlayerPrefs.DeleteKey("pwd");
                PlayerPrefs.DeleteKey("secret");
                PlayerPrefs.DeleteKey("userType");
            }
            else
            {
                // The callback receives the whole parsed dictionary, success field included.
                if (call != null)
                    //回调函数
                    call(obj);
            }
        }
    }

    static public void PushMessage()
    {
        // Needs an HttpService component on the object named Canvas; the static method only finds
        // it and hands off, since coroutines need an instance.
        HttpService httpService = GameObject.Find("Canvas").GetComponent<HttpService>();
        httpService.PushFunction();
    }

    void PushFunction()
    {
        StartCoroutine(Push());
    }

    private IEnumerator Push()
    {
        string post = "{\"content\":\"视频下载成功\",\"aliases\":\"" + PlayerPrefs.GetString("pushId") + "\"}";
        WWWForm form = new WWWForm();
        form.AddField("data", post);
        WWW www = new WWW(pushUrl, form);
        yield return www;
        // Only network errors are logged; a parsed reply causes no further action.
        if (www.isDone)
        {
            if (www.error != null)
            {
                Debug.Log("Push Error:" + www.error);
            }
            else
            {
                Dictionary<string, object> dic = JsonMini.Json.Deserialize(www.text) as Dictionary<string, object>;
                if (dic != null && dic.ContainsKey("success") && dic["success"].ToString() == "0")
                {
                }
            }
        }
    }

    public delegate void Callback(Dictionary<string, object> obj);
}
