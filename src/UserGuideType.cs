/// <summary>
/// Steps of the first-run guide, compared with DataSystem.GuideStep.
/// </summary>
public static class UserGuideType
{
    public const int Guide1 = 1;
}
