namespace Framework
{
    /// <summary>
    /// Container level a window is shown in; a higher level is drawn on top.
    /// </summary>
    public enum UIShowLevel
    {
        Default = 0,
        Front1 = 1,
        Framework = 2,
        Debug = 3
    }
}
