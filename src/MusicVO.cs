/*
 * Holds one music entry's data; progress starts at -1, and four fields are marked obsolete with an
 * empty message.
 */
using System;
using UnityEngine;

public class MusicVO
{
    public string id;
    public string name;
    public bool isMusic;
    [Obsolete("")]
    public string Url;
    [Obsolete("")]
    public string bg;
    [Obsolete("")]
    public string difficulty;
    [Obsolete("")]
    public string musicscore;
    public int progress = -1;
    public bool isReturn;
    public bool inMusicList;


}
