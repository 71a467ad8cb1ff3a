namespace Taldarix.SonoLab.APIClient
{
    /// <summary>
    /// Turns command arguments into the text arguments of a Request.
    /// </summary>
    public static class ArgHelper
    {
        public static string[] Arg(bool value)
        {
            return new string[] { value.ToString() };
        }

        public static string[] Arg(string value)
        {
            return new string[] { value };
        }
    }
}
