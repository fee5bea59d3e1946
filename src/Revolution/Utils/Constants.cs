namespace Revolution.Utils
{
    /// <summary>
    /// Characters shared by the text parsers.
    /// </summary>
    public static class Constants
    {
        public const char SPACE_CHAR = ' ';
    }
}
