/*
 * Three pose kinds: two on the ground, one aerial.
 */
namespace Belretec.Island.Marionettes
{
    public enum PoseType
    {
        GroundLoop,
        GroundNoLoop,
        Aerial,
    }
}
