namespace Belretec.Battle.Test
{
    /// <summary>
    /// A test script that BattleTest ends, undoing what its Test left on the field.
    /// </summary>
    public interface ITestEndable
    {
        void End();
    }
}
