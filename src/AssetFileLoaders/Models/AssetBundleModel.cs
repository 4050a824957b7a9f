/*
 * Database row for one asset bundle, with its path as primary key and its 128-bit hash split into
 * four 32-bit parts stored as long columns.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class AssetBundleModel
  {

    [Key(IsPrimary = true, AutoIncrement = false)]
    public string bundlePath;

    public long bundleHash1;
    public long bundleHash2;
    public long bundleHash3;
    public long bundleHash4;

    public AssetBundleModel() { }

    //sqliteから参照用
    public AssetBundleModel(string fileName, long fileHash1, long fileHash2, long fileHash3, long fileHash4)
    {
      this.bundlePath = fileName;
      this.bundleHash1 = fileHash1;
      this.bundleHash2 = fileHash2;
      this.bundleHash3 = fileHash3;
      this.bundleHash4 = fileHash4;
    }

    //uint[]型のHashから
    public AssetBundleModel(string fileName, uint[] hash)
    {
      // Needs at least four elements; each uint widens into a long without loss.
      this.bundlePath = fileName;
      this.bundleHash1 = hash[0];
      this.bundleHash2 = hash[1];
      this.bundleHash3 = hash[2];
      this.bundleHash4 = hash[3];
    }

    /// <summary>
    /// Each long is cast back to uint, so a stored 4294967295 returns uint.MaxValue, while a value
    /// outside the uint range would keep only its low 32 bits.
    /// </summary>
    public uint[] HashToUintArray()
    {
      return new uint[] { (uint)this.bundleHash1, (uint)this.bundleHash2, (uint)this.bundleHash3, (uint)this.bundleHash4 };
    }

    public UnityEngine.Hash128 GetHash128()
    {
      // The four parts go to Hash128Util in field order, hash 1 to hash 4.
      return Hash128Util.UintArrayToHash128(HashToUintArray());
    }

    public override string ToString()
    {
      return "AssetBundleModel("
          + bundlePath + ", "
          + bundleHash1 + ", "
          + bundleHash2 + ", "
          + bundleHash3 + ", "
          + bundleHash4 + ") ";
    }

    public string ToVerboseString()
    {
      return "AssetBundleModel( " + "bundlePath : " + bundlePath
          + ", bundleHash1 : " + bundleHash1
          + "bundleHash2 : " + bundleHash2
          + "bundleHash3 : " + bundleHash3
          + "bundleHash4 : " + bundleHash4 + ") ";
    }

  }
}
