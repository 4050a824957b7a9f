namespace Belretec.Card
{
	/// <summary>
	/// A kind of behaviour a card's character shows; the value is the demeanorId of the master data's
	/// demeanor rows.
	/// </summary>
	public enum Demeanor
	{
		MovingPattern = 1,
		MovingStrategy = 2,
		Jumpable = 3,
		IdlingTime = 4,
		RunningAccident = 5,
		AppealRatio = 6,
		PlacePreference = 7,
		Appeal = 8,
		LookAround = 9,
		Training = 10,
		RitualOnTemple = 11,
		ActionOnLiftingTile = 12,
		TappedAction = 13,
		WaveHand = 14,
		Win = 15,
		Lose = 16,
		Draw = 17,
		LevelUp = 18,
		Clap = 19,
	}
}
