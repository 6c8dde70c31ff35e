namespace Framework
{
    /// <summary>
    /// Event callback; receives the arguments given to EmitEvent.
    /// </summary>
    public delegate void EventDelegate(params object[] args);
}
