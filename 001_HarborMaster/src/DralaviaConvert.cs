using System;

/// <summary>
/// Base64 conversion of byte data (standard alphabet, with padding).
/// </summary>
public static class DralaviaConvert
{
	public static string ToBase64(byte[] _data)
	{
		return Convert.ToBase64String(_data);
	}

	public static byte[] FromBase64(string _text)
	{
		return Convert.FromBase64String(_text);
	}

	public static string ToBase64String(byte[] _data)
	{
		return ToBase64(_data);
	}

	public static byte[] FromBase64String(string _text)
	{
		return FromBase64(_text);
	}
}
