namespace Belretec.Common.UI.UICanvas
{
    /// <summary>
    /// The canvas of a card screen opened from a prefab.
    /// </summary>
    public class CardUICanvasBehaviour : UICanvasBehaviour
    {
    }
}
