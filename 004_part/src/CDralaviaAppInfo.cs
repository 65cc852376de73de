using System;

public class CDralaviaAppInfo
{
    /// <summary>
    /// The values below are written by the build script.
    /// </summary>
    public static bool GeneratedByBuildScript = true;

    // date when this data was generated (stored in UTC).
    public static DateTime BuildDate = new DateTime(636306970190000000L, DateTimeKind.Utc);

    // machine node if build on windows
    public static string BuildMachineNode = "BuildServerWin8";

    // machine system if build on windows
    public static string BuildMachineSystem = "Windows";

    // machine system release if build on windows
    public static string BuildMachineRelease = "8";

    // machine system version if build on windows
    public static string BuildMachineVersion = "6.2.9200";
    /// <summary>
    /// "---" means no build number was set.
    /// </summary>
    public static string BuildNumber = "---";

    // only used on amazon build
    public static bool UseApkExtension = false; // specific for amazon build, otherwise ignored

    /// <summary>
    /// True only in the Windows or macOS editor. Builds for any platform return false.
    /// </summary>
    public static bool IsInEditor()
    {
        return (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
            UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor);
    }
}
