/*
 * One slot of a formation: its x and y, layout order and default color.
 */
namespace Belretec.Common.Storage
{
    public class FormationPositionData : BaseStorageData
    {
        public long formationId;
        public int x;
        public int y;
        public int layoutOrder;
        public int defaultColor;
    }
}
