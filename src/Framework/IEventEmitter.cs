namespace Framework
{
    /// <summary>
    /// Something that holds named events and calls their callbacks on emit.
    /// </summary>
    public interface IEventEmitter
    {
        void OnEvent(string name, EventDelegate cb);
        void OffEvent(string name, EventDelegate cb);
        void EmitEvent(string name, params object[] args);
        bool IsOnEvent(string name);
    }
}
