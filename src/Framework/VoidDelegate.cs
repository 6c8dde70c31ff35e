namespace Framework
{
    /// <summary>
    /// Callback with no arguments, e.g. a dialog button or a window close.
    /// </summary>
    public delegate void VoidDelegate();
}
