/*
 * Carries one integer, unopenCount, which ToString reports, and the parameterless constructor
 * leaves it at 0 until it is assigned.
 */
namespace Belretec.Network.API.Models.Responses {
    [InfoType("UpdateBoxStateResponseInfo")]
    public class UpdateBoxStateResponseInfo : ResponseInfoBase {
        public int unopenCount;

        public UpdateBoxStateResponseInfo() {
        }

        public UpdateBoxStateResponseInfo(int unopenCount) {
            this.unopenCount = unopenCount;
        }

        public override string ToString() {
            return string.Concat("UpdateBoxStateResponseInfo ( ", "unopenCount: ", unopenCount, ")");
        }
    }

}
