/// <summary>
/// Selects the store platform the game runs as, Google Play unless changed.
/// </summary>
public static class NorvitiaPlatform
{
    public enum PlatformType
    {
        GooglePlay,
        Amazon,
        iOS,
        PC
    }

    public static PlatformType platformType = PlatformType.GooglePlay;
}
