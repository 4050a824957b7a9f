// Stand-in for the engine's scene render settings: holds the skybox material and draws nothing.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
