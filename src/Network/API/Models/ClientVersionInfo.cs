/*
 * Holds a platform kind with two version strings, acceptVersion and serverVersion. The class only
 * stores and prints them and does no version comparison of its own, so any parsing or ordering of
 * the strings is left to its callers.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("ClientVersionInfo")]
    public class ClientVersionInfo : InfoBase
    {
        public int platformKind;
        public string acceptVersion;
        public string serverVersion;

        public ClientVersionInfo() {}

        public ClientVersionInfo(
            int platformKind,
            string acceptVersion,
            string serverVersion
        ){
            this.platformKind = platformKind;
            this.acceptVersion = acceptVersion;
            this.serverVersion = serverVersion;

        }

        public override string ToString()
        {
            return "ClientVersionInfo ( "
                + "platformKind: " + platformKind + ", "
                + "acceptVersion: " + acceptVersion + ", "
                + "serverVersion: " + serverVersion + ")";
        }
    }
}
