/// <summary>
/// The build's version, written by the build.
/// </summary>
public static class CurrentBundleVersion
{
    public const int bundleVersionCode = 10;
    public const string bundleVersion = "1.3.0";
}
