// Stand-in for GraphicCast of the Unity UI Extensions package: a graphic that only takes raycasts and draws nothing.
namespace UnityEngine.UI.Extensions
{
    public class GraphicCast : Graphic
    {
    }
}
