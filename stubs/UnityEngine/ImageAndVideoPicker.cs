// Stand-in for the ImageAndVideoPicker plug-in, not the real one: the game names its namespace only.
namespace ImageAndVideoPicker
{
    public static class AndroidPicker
    {
    }
}
