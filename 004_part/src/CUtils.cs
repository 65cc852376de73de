using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Small shared helpers: frame times, clamping, easing, binary stream values, random strings.
/// </summary>
public class CUtils
{
    public enum EaseType
    {
        /// <summary>
        /// Rises along a quarter sine wave from 0 (no distance) to 1 (distance of a whole range).
        /// </summary>
        SinTime,
    }

    private static System.Random m_Random = new System.Random();

    private const string ALPHANUMERIC_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// Seconds of the last frame, scaled by Time.timeScale.
    /// </summary>
    public static float DeltaTime
    {
        get { return Time.deltaTime; }
    }

    /// <summary>
    /// Seconds of the last frame, not affected by Time.timeScale.
    /// </summary>
    public static float DeltaTimeUnaffected
    {
        get { return Time.unscaledDeltaTime; }
    }

    /// <summary>
    /// The time elapsed for this frame's manager update.
    /// </summary>
    public static float UpdateTimer()
    {
        return DeltaTime;
    }

    public static float Clamp(float _Value, float _Min, float _Max)
    {
        return Mathf.Clamp(_Value, _Min, _Max);
    }

    public static float GetEaseFactor(EaseType _Type, float _Value, float _Target, float _Range)
    {
        return GetEaseFactor(_Type, _Value, _Target, _Range, 0.0f);
    }

    /// <summary>
    /// A factor in [_MinFactor, 1] that grows with the distance between _Value and _Target,
    /// reaching 1 at a distance of _Range or more.
    /// </summary>
    public static float GetEaseFactor(EaseType _Type, float _Value, float _Target, float _Range, float _MinFactor)
    {
        float _Progress = _Range > 0.0f ? Mathf.Clamp01(Math.Abs(_Target - _Value) / _Range) : 1.0f;
        float _Factor = _Progress;
        switch (_Type)
        {
            case EaseType.SinTime:
                _Factor = (float)Math.Sin(_Progress * Math.PI * 0.5);
                break;
        }
        return Math.Max(_Factor, _MinFactor);
    }

    /// <summary>
    /// Writes 4 bytes, little endian, as BinaryWriter does.
    /// </summary>
    public static void WriteToStream(Stream _Stream, int _Value)
    {
        new BinaryWriter(_Stream).Write(_Value);
    }

    /// <summary>
    /// Writes the 4 bytes of the IEEE single, little endian.
    /// </summary>
    public static void WriteToStream(Stream _Stream, float _Value)
    {
        new BinaryWriter(_Stream).Write(_Value);
    }

    /// <summary>
    /// Writes one byte, 1 for true and 0 for false.
    /// </summary>
    public static void WriteToStream(Stream _Stream, bool _Value)
    {
        new BinaryWriter(_Stream).Write(_Value);
    }

    /// <summary>
    /// The Read methods read what WriteToStream wrote; they throw EndOfStreamException when the
    /// stream ends before.
    /// </summary>
    public static int ReadFromStreamInt(Stream _Stream)
    {
        return new BinaryReader(_Stream).ReadInt32();
    }

    public static float ReadFromStreamFloat(Stream _Stream)
    {
        return new BinaryReader(_Stream).ReadSingle();
    }

    public static bool ReadFromStreamBool(Stream _Stream)
    {
        return new BinaryReader(_Stream).ReadBoolean();
    }

    /// <summary>
    /// A random string of _Length letters and digits.
    /// </summary>
    public static string GetRandomAlphaNumericString(int _Length)
    {
        char[] _Chars = new char[_Length];
        lock (m_Random)
        {
            for (int i = 0; i < _Length; i++)
            {
                _Chars[i] = ALPHANUMERIC_CHARS[m_Random.Next(ALPHANUMERIC_CHARS.Length)];
            }
        }
        return new string(_Chars);
    }

    /// <summary>
    /// The name under which a framework (system) object is created. A player uses the plain name,
    /// which CDralaviaMasterManager's GameObject.Find("MasterManagerUpdater") looks for, so an
    /// updater placed in the scene is not doubled.
    /// </summary>
    public static string GetSystemStringPrefix(string _Name)
    {
        return _Name;
    }
}
