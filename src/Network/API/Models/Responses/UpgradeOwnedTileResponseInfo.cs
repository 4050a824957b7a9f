/*
 * A response with no payload fields, whose ToString yields the class name followed by empty
 * parentheses.
 */
namespace Belretec.Network.API.Models.Responses {
    [InfoType("UpgradeOwnedTileResponseInfo")]
    public class UpgradeOwnedTileResponseInfo : ResponseInfoBase {

        public UpgradeOwnedTileResponseInfo() {
        }

        public override string ToString() {
            return string.Concat("UpgradeOwnedTileResponseInfo ( ", ")");
        }
    }

}
