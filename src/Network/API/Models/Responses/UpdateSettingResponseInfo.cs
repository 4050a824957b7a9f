/*
 * Carries one SettingInfo object, and ToString embeds that object's own ToString, so a null
 * setting prints as an empty value.
 */
namespace Belretec.Network.API.Models.Responses {
    [InfoType("UpdateSettingResponseInfo")]
    public class UpdateSettingResponseInfo : ResponseInfoBase {
        public SettingInfo setting;

        public UpdateSettingResponseInfo() {
        }

        public UpdateSettingResponseInfo(SettingInfo setting) {
            this.setting = setting;
        }

        public override string ToString() {
            return string.Concat("UpdateSettingResponseInfo ( ", "setting: ", setting, ")");
        }
    }

}
