/// <summary>
/// ビルド時のシーンに合わせて適切に変更するクラス
/// </summary>
public static class cSceneName
{
    /// <summary>
    /// Values repeat the member names and match the scene file names in the paths on
    /// cSceneNameEnum, so a renamed scene needs this constant, cSceneNameEnum and
    /// cSceneNameBuildEnum changed together.
    /// </summary>
    public const string Transition     = "Transition"    ;
    public const string Caution        = "Caution"       ;
    public const string Title          = "Title"         ;
    public const string Loading        = "Loading"       ;
    public const string Prologue       = "Prologue"      ;
    public const string Home           = "Home"          ;
    public const string Profile        = "Profile"       ;
    public const string Talk           = "Talk"          ;
    public const string Shop           = "Shop"          ;
    public const string SystemMenu     = "SystemMenu"    ;
    public const string Adventure      = "Adventure"     ;
    public const string Debug          = "Debug"         ;
    public const string Testbed        = "Testbed"       ;
}
