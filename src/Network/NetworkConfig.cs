/*
 * Holds compile-time network settings: integer codes for the server modes, the selected mode, a
 * data reset switch and the base URLs for the API, asset bundles and static pages.
 */
namespace Belretec.Network
{
    public class NetworkConfig
    {
        public const int DUMMY = 1;
        public const int LOCAL = 2;
        public const int STAGE1 = 3;
        public const int STAGE2 = 4;
        public const int PRODUCT = 5;
        public const int INWIFI = 6;

        public const bool ResetData = false;

        //default:PRODUCT
        public const int Mode = PRODUCT;

        #region Server Url
        public const string ServerUrl = "https://api.game-service.example";

        public const string AssetBundleUrl = "https://resource.game-service.example";

        public const string StaticPageUrl = "https://game-service.example";
        #endregion
    }
}
