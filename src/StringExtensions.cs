using System;
using Ionic.Zlib;

public static class StringExtensions
{
	/// <summary>
	/// Base64 text of zlib-compressed UTF-8, as the backend sends its large data.
	/// </summary>
	public static string Decompressed(this string compressed)
	{
		return ZlibStream.UncompressString(Convert.FromBase64String(compressed));
	}

	public static bool IsNullOrEmpty(this string text)
	{
		return string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// Text longer than maxLength is cut to it and ends with the suffix.
	/// </summary>
	public static string Cut(this string text, int maxLength, string suffix)
	{
		if (text == null || text.Length <= maxLength)
		{
			return text;
		}
		return text.Substring(0, maxLength) + suffix;
	}
}
