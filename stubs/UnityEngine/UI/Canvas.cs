// Stand-in for Unity's UnityEngine.Canvas and UnityEngine.Font: plain holders (the game only finds the canvas and assigns fonts).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
    public class Font : Object { }
}
