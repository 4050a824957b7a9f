using UnityEngine;

namespace Belretec.Battle
{
    /// <summary>
    /// Empty component; it holds no state or behaviour.
    /// </summary>
    public class PushPower : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
