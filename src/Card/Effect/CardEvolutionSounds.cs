namespace Belretec.Card.Effect
{
    /// <summary>
    /// The sound keys of the card evolution effect; none is registered yet.
    /// </summary>
    public enum CardEvolutionSounds
    {
    }
}
