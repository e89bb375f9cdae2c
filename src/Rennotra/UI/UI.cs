namespace Rennotra.UI
{
    public static class UI
    {
        /// <summary>
        /// While false, every SimpleButton ignores pointer events.
        /// </summary>
        public static bool interactive = true;
    }
}
