namespace Belretec.BattleEntrance
{
    /// <summary>
    /// Why the attack button of the deck select screen is on or off.
    /// </summary>
    public enum AttackButtonState
    {
        Undefined,
        Enable,
        LackUnit,
    }
}
