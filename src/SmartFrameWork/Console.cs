namespace SmartFrameWork
{
    /// <summary>
    /// The project's log line, written to the standard output.
    /// </summary>
    public static class Console
    {
        public static void WriteLine(string text)
        {
            System.Console.WriteLine(text);
        }
    }
}
