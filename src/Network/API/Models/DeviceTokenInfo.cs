/*
 * Pairs a device type code with a token string. The full constructor sets both, and ToString
 * prints both.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("DeviceTokenInfo")]
    public class DeviceTokenInfo : InfoBase
    {
        public int deviceType;
        public string token;

        public DeviceTokenInfo() {}

        public DeviceTokenInfo(
            int deviceType,
            string token
        ){
            this.deviceType = deviceType;
            this.token = token;

        }

        public override string ToString()
        {
            return "DeviceTokenInfo ( "
                + "deviceType: " + deviceType + ", "
                + "token: " + token + ")";
        }
    }
}
