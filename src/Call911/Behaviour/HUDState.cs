namespace Call911.Behaviour
{
    /// <summary>
    /// The layout whose HUD shows the news of reports beside the map: landscape, where a report's
    /// panel fits next to the map.
    /// </summary>
    public static class HUDState
    {
        public const GameOrientation.ORIENTATION_MODE news = GameOrientation.ORIENTATION_MODE.LANDSCAPE;
    }
}
