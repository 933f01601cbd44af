/*
 * Requests to the game's server: the answer's JSON reaches the callback as a Hashtable, its lists
 * as ArrayList; a failed request shows the hint panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void HttpCallback(Hashtable ht);

public class HttpMngr : MonoBehaviour
{
    public static string url = "http://127.0.0.1/drum/";

    static HttpMngr single;

    public static HttpMngr GetSingleton()
    {
        if (single == null)
        {
            GameObject go = new GameObject("HttpMngr");
            DontDestroyOnLoad(go);
            single = go.AddComponent<HttpMngr>();
        }
        return single;
    }

    /// <summary>
    /// Sends args as form fields.
    /// </summary>
    public void Post(string path, Hashtable args, HttpCallback callback)
    {
        WWWForm form = new WWWForm();
        foreach (DictionaryEntry e in args)
        {
            form.AddField(e.Key.ToString(), e.Value.ToString());
        }
        StartCoroutine(Send(new WWW(url + path, form), callback));
    }

    /// <summary>
    /// Sends args as a query string.
    /// </summary>
    public void Get(string path, Hashtable args, HttpCallback callback)
    {
        string query = "";
        foreach (DictionaryEntry e in args)
        {
            query += (query.Length == 0 ? "?" : "&") + Uri.EscapeDataString(e.Key.ToString()) + "=" + Uri.EscapeDataString(e.Value.ToString());
        }
        StartCoroutine(Send(new WWW(url + path + query), callback));
    }

    IEnumerator Send(WWW www, HttpCallback callback)
    {
        using (www)
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error + "        whereform:" + www.url);
                UIManage.Single.hintPanel.ShowHint("获取数据失败", "请检查网络连接", new string[] { "取消" }, new EventTriggerListener.VoidDel[] { o => { UIManage.Single.hintPanel.HideHint(); LoadingScript.inst.Hide(); } });
            }
            else if (callback != null)
            {
                callback(ToTable(JsonMini.Json.Deserialize(www.text)) as Hashtable);
            }
        }
    }

    static object ToTable(object o)
    {
        Dictionary<string, object> dict = o as Dictionary<string, object>;
        if (dict != null)
        {
            Hashtable ht = new Hashtable();
            foreach (KeyValuePair<string, object> pair in dict)
            {
                ht[pair.Key] = ToTable(pair.Value);
            }
            return ht;
        }
        List<object> list = o as List<object>;
        if (list != null)
        {
            ArrayList array = new ArrayList();
            foreach (object item in list)
            {
                array.Add(ToTable(item));
            }
            return array;
        }
        return o;
    }
}
