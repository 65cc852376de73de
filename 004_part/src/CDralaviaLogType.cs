using System;

/// <summary>
/// Log categories as bit flags; CDralaviaDebug.LogFilter holds per level the categories that pass.
/// </summary>
[Flags]
public enum CDralaviaLogType
{
    Default = 1 << 0,
    Editor = 1 << 1,
    GUI = 1 << 2,
    Communication = 1 << 3,
    Sound = 1 << 4,
    Match = 1 << 5,
    AI = 1 << 6,
    Facebook = 1 << 7,
    IO = 1 << 8,
    Logic = 1 << 9,
    Mail = 1 << 10,
    AssetProcessor = 1 << 11,
    Memory = 1 << 12,
    Tk2d = 1 << 13,
    Entity = 1 << 14,
    HD = 1 << 15,
    CIT_PROJECT = 1 << 16,
    MANAGERS_AUDIO = 1 << 17,
    SCREEN = 1 << 18,
    LOGIC = Logic,
}
