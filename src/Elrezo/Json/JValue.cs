/*
 * Holds any object as an untyped JSON value; the field is public and can be replaced.
 */
namespace Elrezo.Json
{

    /// <summary>
    /// 型に変換せずに取り出したJSONの値。
    /// </summary>
    public class JValue
    {
        public object jsonObject;

        public JValue(object jsonObject)
        {
            this.jsonObject = jsonObject;
        }
    }
}
