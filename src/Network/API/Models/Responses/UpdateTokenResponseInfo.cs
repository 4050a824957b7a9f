/*
 * Carries one DeviceTokenInfo object, and ToString embeds that object's own ToString output, so a
 * null deviceTokenInfo leaves the field text empty.
 */
namespace Belretec.Network.API.Models.Responses {
    [InfoType("UpdateTokenResponseInfo")]
    public class UpdateTokenResponseInfo : ResponseInfoBase {
        public DeviceTokenInfo deviceTokenInfo;

        public UpdateTokenResponseInfo() {
        }

        public UpdateTokenResponseInfo(DeviceTokenInfo deviceTokenInfo) {
            this.deviceTokenInfo = deviceTokenInfo;
        }

        public override string ToString() {
            return string.Concat("UpdateTokenResponseInfo ( ", "deviceTokenInfo: ", deviceTokenInfo, ")");
        }
    }

}
