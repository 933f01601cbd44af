/*
 * MusicGameManage.nowState values.
 */
public static class MusicState
{
    public const int play = 0;
}
