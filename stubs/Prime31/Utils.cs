// Stand-in for Prime31's Utils: logObject writes an object's text to the console.
namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            System.Console.WriteLine(obj == null ? "null" : obj.ToString());
        }
    }
}
