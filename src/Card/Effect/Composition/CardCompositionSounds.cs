namespace Belretec.Card.Effect.Composition
{
    /// <summary>
    /// The sound keys of the card composition effect; none is registered yet.
    /// </summary>
    public enum CardCompositionSounds
    {
    }
}
