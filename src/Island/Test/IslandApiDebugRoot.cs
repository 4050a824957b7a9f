/*
 * Debug screen that shows owned-tile position data and a raw API response as text. Start fills the
 * status text from ownedTilePositionInfos and prints null when the list is unset.
 * UpdateResponseText shows any response through its ToString.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Belretec.Network.API.Models;

namespace Belretec.Island.Test
{
    public class IslandApiDebugRoot : MonoBehaviour
    {
        public Text statusText;
        public Text responseText;


        public List<OwnedTilePositionInfo> ownedTilePositionInfos;

        private void Start()
        {
            UpdateStatusText();
        }

        public string MakeStatusText()
        {
            var statusText = "Status: \n";
            statusText += " ownedTileInfos: ";
            statusText += ownedTilePositionInfos == null ? "null" : OwnedTileInfosToString(ownedTilePositionInfos);
            statusText += "\n";

            return statusText;
        }

        public void UpdateStatusText()
        {
            statusText.text = MakeStatusText();
        }

        public void UpdateResponseText(object response)
        {
            responseText.text = "Response: \n" + response.ToString() + "\n";
        }

        public void GetOwnedTileInfos()
        {
        }

        public string OwnedTileInfosToString(List<OwnedTilePositionInfo> ownedTilePositionInfos)
        {
            string result = "[";
            // Each element is followed by a comma and a space, including the last one. Two items
            // give "[a, b, ]" and an empty list gives "[]".
            ownedTilePositionInfos.ForEach(x => result += x.ToString() + ", ");
            result += "]";
            return result;
        }
    }
}
