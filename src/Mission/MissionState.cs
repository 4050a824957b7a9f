/*
 * Integer states for MissionUIRoot.ChangeState; Waiting spans pending reward requests and list
 * refreshes.
 */
namespace Belretec.Mission
{
    public class MissionState
    {
        public const int Normal = 1;
        public const int Waiting = 2;
    }
}
