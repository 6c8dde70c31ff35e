namespace Framework
{
    /// <summary>
    /// Object told by its pool when it is reused or parked; __Key is the pool key it was made for.
    /// </summary>
    public interface IObjectPoolEntity
    {
        object __Key { get; set; }
        void __OnInit();
        void __OnRemove();
    }
}
