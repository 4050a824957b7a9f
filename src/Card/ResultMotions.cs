namespace Belretec.Card
{
    // The motions a captain plays on the battle result screen, one enum per demeanor
    // (Demeanor.Win .. Demeanor.Clap); the value is the action that DemeanorSet.GetAction draws,
    // and 0, its default action, is none of them.

    public enum WinMotion
    {
        FistBump = 1,
        Boast = 2,
        Spin = 3,
        Dust = 4,
        Bow = 5,
    }

    public enum LoseMotion
    {
        Cry = 1,
        Frustrate = 2,
        Sulk = 3,
        Depressed = 4,
    }

    public enum DrawMotion
    {
        Idle = 1,
    }

    public enum LevelUpMotion
    {
        Banzai1 = 1,
        Banzai2 = 2,
        DoubleJump1 = 3,
        DoubleJump2 = 4,
    }

    public enum ClapMotion
    {
        Applause1 = 1,
        Applause2 = 2,
    }
}
