namespace Framework
{
    /// <summary>
    /// Kind of ad. The numbers are saved ("ads_times" + n) and switched on, so keep them.
    /// </summary>
    public enum AdsType
    {
        Banner = 0,
        Inter = 1,
        Video = 2
    }
}
