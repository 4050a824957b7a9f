namespace Belretec.Home
{
    /// <summary>
    /// One part of the plane parent UI (wallpaper, title bar, pillars...). The switcher inits each
    /// part once, prepares it for the next PlaneUIParameter, then hides and shows it around a
    /// switch.
    /// </summary>
    public interface IPlaneParentUIParts
    {
        void Init(PlaneParentUIExternalObjects objects);

        bool IsInited { get; }

        void Prepare(PlaneUIParameter parameter);

        bool IsPrepared { get; }

        void DisableRaycastEvent();

        void CheckHide(PlaneUIParameter parameter);

        void CheckShow(PlaneUIParameter parameter);

        void EnableRaycastEvent(PlaneUIParameter parameter);

        void DestroyParts();
    }
}
