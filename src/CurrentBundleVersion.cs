/// <summary>
/// Holds the app's version string and its iOS and Android build numbers.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string version = "1.1.14";
    public static readonly int iosBuildNumber = 90;
    public static readonly int androidBuildNumber = 90;
}
