/*
 * Holds inspector-assigned animator controllers and tutorial marker prefabs for release builds.
 * The three controller getters return the assigned assets themselves. PushLimitLine,
 * WeaponAreaMarker, MovePointer and MoveArrow each instantiate a fresh copy per call.
 */
namespace Belretec.Battle.Tutorial{
	using UnityEngine;

public class TutorialFactoryInRelease : MonoBehaviour {
    [SerializeField]
    AnimatorOverrideController captainGUI_Carge;

    [SerializeField]
    AnimatorOverrideController captainGUI_Detail;

    [SerializeField]
    RuntimeAnimatorController captainUnitStatusBase_Chage;

    [SerializeField]
    GameObject pushLimitLine;

    [SerializeField]
    WeaponAreaMarker weaponAreaMarker;
    [SerializeField]
    MovePointer movePointer;
    [SerializeField]
    MoveArrow moveArrow;

    public AnimatorOverrideController CaptainGUIChargeController() {
        return captainGUI_Carge;
    }

    public AnimatorOverrideController CaptainGUIDetailController() {
        return captainGUI_Detail;
    }

    public RuntimeAnimatorController CaptainUnitStatusBaseChargeController() {
        return captainUnitStatusBase_Chage;
    }

    /// <summary>
    /// Every call creates a new scene object, so repeated calls yield separate instances that the
    /// caller must track and destroy.
    /// </summary>
    public GameObject PushLimitLine() {
        return Instantiate(pushLimitLine);
    }

    public WeaponAreaMarker WeaponAreaMarker() {
        return Instantiate(weaponAreaMarker);
    }

    public MovePointer MovePointer() {
        return Instantiate(movePointer);
    }

    public MoveArrow MoveArrow() {
        return Instantiate(moveArrow);
    }
}
}
