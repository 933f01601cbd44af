// Stand-in for the ImageAndVideoPicker plug-in, not the real library: the game names its namespace
// but calls nothing in it (files are picked through GlobalTool.ShowFileForm).
namespace ImageAndVideoPicker
{
    public static class AndroidPicker
    {
    }
}
