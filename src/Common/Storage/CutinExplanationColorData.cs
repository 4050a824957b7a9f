/*
 * Record pairing an original color string with a cutin color string.
 */
namespace Belretec.Common.Storage
{
    public class CutinExplanationColorData : BaseStorageData
    {
        public string originalColor;
        public string cutinColor;
    }
}
