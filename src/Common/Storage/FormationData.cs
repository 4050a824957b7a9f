/*
 * Formation record holding name and explanation text; its icon and button paths repeat file, so
 * wedge gives Formation/Icon/wedge/wedge.
 */
namespace Belretec.Common.Storage
{
    public class FormationData : BaseStorageData
    {
        public string name;
        public string explanation;
        public string file;


        const string imageDir = "Textures/Formation/";
        public string FormationIconImageFullPath => "Formation/Icon/{0}/{0}".Fmt(file);
        public string FormationButtonImageFullPath => "Formation/Button/{0}/{0}".Fmt(file);
    }
}
