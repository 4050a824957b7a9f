/*
 * When Unity calls Start, sends a conversion with the inspector-set url, then starts a session.
 */
using UnityEngine;

public class FoxPluginInitializer : MonoBehaviour {

    // default URL 
    [SerializeField]
    private string url = "default";

    private void Start () {
        FoxPlugin.sendConversion (url);
        FoxPlugin.sendStartSession ();
    }
}
