/*
 * Abstract base for card screen parameters, holding their shared prefab folder.
 */
namespace Belretec.Home
{
    public abstract class CardUIParameter : PlaneUIParameter
    {
        protected const string uiDir = "Prefabs/Card/UI/";
    }
}
