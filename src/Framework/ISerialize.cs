namespace Framework
{
    /// <summary>
    /// Data that saves itself to a string and loads itself back.
    /// </summary>
    public interface ISerialize
    {
        string Serialize();
        void Deserialize(string s = "");
    }
}
