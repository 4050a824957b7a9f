/*
 * Gives each supported TreasureEnum a display name and a counter word, drawn from six static
 * instances picked by a switch; for any other value, Name and Classifier throw
 * NotSupportedException.
 */
using Belretec.Common.Enum;
using System;

public static class TreasureEnumExtensions
{
    /// <summary>
    /// Entries built without a classifier, such as gem and ration, get the default counter word
    /// from Treasure.
    /// </summary>
    private static readonly TreasureEnumInstance cardTreasureEnumInstance = Treasure("武将", "枚");
    private static readonly TreasureEnumInstance islandTreasureEnumInstance = Treasure("島", "個");
    private static readonly TreasureEnumInstance itemTreasureEnumInstance = Treasure("アイテム","個");
    private static readonly TreasureEnumInstance gemTreasureEnumInstance = Treasure("ジェム");
    private static readonly TreasureEnumInstance goldTreasureEnumInstance = Treasure("ゴールド","ゴールド");
    private static readonly TreasureEnumInstance rationTreasureEnumInstance = Treasure("食料");

    /// <summary>
    /// Each call for the same value returns the same shared instance, so nothing is allocated per
    /// call.
    /// </summary>
    public static string Name(this TreasureEnum treasureType) {
        return GetTreasureEnumInstance(treasureType).name;
    }

    public static string Classifier(this TreasureEnum treasureType) {
        return GetTreasureEnumInstance(treasureType).classifier;
    }

	/// <summary>
	/// These defaults match the field initializers of TreasureEnumInstance, so an omitted argument
	/// leaves that field at its initial value.
	/// </summary>
	private static TreasureEnumInstance Treasure(string name = "???", string classifier = "個" ) {
		TreasureEnumInstance instance = new TreasureEnumInstance();
		instance.name = name;
		instance.classifier = classifier;
		return instance;
	}

    private static TreasureEnumInstance GetTreasureEnumInstance(TreasureEnum treasureType) {
        switch (treasureType) {
            case TreasureEnum.Card: return cardTreasureEnumInstance;
            case TreasureEnum.Island: return islandTreasureEnumInstance;
            case TreasureEnum.Item: return itemTreasureEnumInstance;
            case TreasureEnum.Gem: return gemTreasureEnumInstance;
            case TreasureEnum.Gold: return goldTreasureEnumInstance;
            case TreasureEnum.Ration: return rationTreasureEnumInstance;
            default:
                throw new NotSupportedException();
        }
    }

    class TreasureEnumInstance {
        public string name = "???";
        public string classifier = "個";
	}
}
