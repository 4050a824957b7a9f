/*
 * Holds a weapon row. The file field names the prefab and its images under several folders. The
 * spread fields are integers in ten-thousandths, which the properties turn into floats. The
 * minimum spread grows linearly with level while the maximum stays fixed. Damage calculation is
 * handed to a WeaponDamageCalculator built from the weapon id.
 */
using Belretec.Battle;
using Elrezo;

namespace Belretec.Common.Storage {
public class WeaponData : BaseStorageDataWithSortingOrder {

    public string name;                               // 武器名
    public string file;                               // プレハブファイル名
    public int spreadMinBase;                         // 武器Aの弾ブレ最低値基礎値
    public int spreadMinChange;                       // 武器AのLv別斜加算値
    public int spreadMax;                             // 武器BのMAX値

    public static string prefabDir = "Battle/Weapon/";
    public static string imageDir = "Textures/Card/Weapon/";
    /// <summary>
    /// Filter item and menu buttons read from the same folder, so both resolve to the same image
    /// for a weapon.
    /// </summary>
    public static string filterItemButtonDir = imageDir + "Filter/";
    public static string filterMenuButtonDir = imageDir + "Filter/";
    public static string weaponThumbnailDir = imageDir + "Thumbnail/";
    public static string parameterWeaponThumbnailDir = imageDir + "Parameter/";
    public static string undefinedWeaponImageFullPath = WeaponData.imageDir + "UndefinedWeapon";

    public string PrefabPath { get { return prefabDir + file; } }
    public string FilterItemButtonImagePath { get { return filterItemButtonDir + file; } }
    public string FilterMenuButtonImagePath { get { return filterMenuButtonDir + file; } }
    public string WeaponThumbnailImagePath { get { return weaponThumbnailDir + file; } }
    public string WeaponDetailImagePath { get { return parameterWeaponThumbnailDir + file; } }
    public string ParameterWeaponThumbnailPath { get { return parameterWeaponThumbnailDir + file; } }

    public float SpreadMinBase { get { return spreadMinBase / 10000.0f; } }
    public float SpreadMinChangePerLevel { get { return spreadMinChange / 10000.0f; } }
    public float SpreadMax { get { return spreadMax / 10000.0f; } }

    public float SpreadMin(long level) {
        // Gives the minimum spread at a level: base 500, change 10 and level 20 give (500 + 200) /
        // 10000 = 0.07.
        return (spreadMinBase + spreadMinChange * level) / 10000.0f;
    }
    public float SpreadCenter {
        get {
            // Gives the midpoint of the level-free minimum and the maximum: base 500 and max 1500
            // give 2000 / 20000 = 0.1.
            return (spreadMinBase + spreadMax) / 20000.0f;
        }
    }

    public WeaponDamageCalculator GetWeaponDamageCalculator() {
        // The long id is cast to int for the calculator.
        return new WeaponDamageCalculator((int)id);
    }

}
}
