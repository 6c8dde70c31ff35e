namespace Framework
{
    /// <summary>
    /// How the design resolution is fitted to the screen. None means use the App's policy.
    /// </summary>
    public enum ResolutionPolicy
    {
        None,
        ShowAll,
        NoBorder,
        FixedWidth,
        FixedHeight
    }
}
