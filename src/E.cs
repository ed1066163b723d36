/*
 * String extension helpers for a reversible base64 encoding and for shifting each character code,
 * plus conversions between radian angles and unit vectors.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;

public static class EM {
	/// <summary>
	/// Encoding base64s the UTF-8 bytes, drops trailing '=' padding and appends "010"; decoding
	/// strips that suffix and pads back to a multiple of four, e.g. "hi" gives "aGk=", then
	/// "aGk010", and decodes back to "hi".
	/// </summary>
	public static string Julius(this string s, bool encode) {
		if (encode) {
			s = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
			s = Regex.Replace(s, "=+$", String.Empty);
			return s + "010";
		} else {
			s = Regex.Replace(s, "010$", String.Empty);
			if (s.Length % 4 != 0) {
				s += new String('=', 4 - s.Length % 4);	
			}
			return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(s));	
		}
	}
	public static string Caesar(this string source, short shift) {
		int MaxChar = Convert.ToInt32(char.MaxValue);
		int MinChar = Convert.ToInt32(char.MinValue);

		char[] buffer = source.ToCharArray();

		for (int i=0; i<buffer.Length; i++) {
			
			int shifted = Convert.ToInt32(buffer[i]) + shift;

			// Out-of-range codes wrap by MaxChar (65535), so code 65535 shifted by 1 becomes 1,
			// and code 0 shifted by -1 becomes 65534.
			if (shifted > MaxChar) {
				shifted -= MaxChar;
			}
			else if (shifted < MinChar) {
				shifted += MaxChar;
			}

			buffer[i] = Convert.ToChar(shifted);
		}
		return new string(buffer);
	}
}

public class mathUtil {
	/// <summary>
	/// Angles are in radians, since Mathf.Cos and Mathf.Sin take radians, so the result is a unit
	/// vector.
	/// </summary>
	public static Vector2 Vector2FromAngle(float angle) {
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
	}
	public static Vector3 Vector3FromAngle(float angle) {
		return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);
	}

	public static float AngleFromVector(Vector3 v) {
		// Atan2 returns radians from -π to π, measured from the positive x axis.
		return Mathf.Atan2(v.y, v.x);
	}
	public static float AngleFromVector(Vector2 v) {
		return Mathf.Atan2(v.y, v.x);
	}
}
