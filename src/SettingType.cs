/// <summary>
/// Keys for eight player settings: display, frame rate, axis inversion and language.
/// </summary>
public enum SettingType
{
    VSync,
    WindowMode,
    Quality,
    Resolution,
    MaxFPS,
    InvertX,
    InvertY,
    Language
}
