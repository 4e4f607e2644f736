/*
 * Stores a color as three bytes and converts it to and from float3 in sRGB (0..1) or linear space,
 * and to and from Unity's Color32. The linear conversions go through the sRGB path. ToLinear
 * divides by 255 and then applies the sRGB curve to each channel. FromLinear applies the inverse
 * curve and then FromSrgb's clamping and rounding.
 */
using System;
using Unity.Burst;
using Unity.Mathematics;
using UnityEngine;

namespace Game.Modules.Painting
{
	/// <summary>
	/// 8 bits per channel type
	/// </summary>
	[System.Serializable]
	public struct Rgb24 : IEquatable<Rgb24>
	{
		public byte r, g, b;

		public Rgb24(byte r, byte g, byte b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
		}

		/// <summary>
		/// Get the color in sRGB (0, 1) space
		/// </summary>
		/// <returns></returns>
		public readonly float3 ToSrgb()
		{
			return new float3(r, g, b) / 255.0f;
		}

		public readonly float3 ToLinear()
		{
			return SrgbToLinear(ToSrgb());
		}

		public static Rgb24 FromSrgb(float3 color)
		{
			// Clamping to 0..1 before scaling keeps the byte casts in range. For example, 1.2
			// becomes 1, then 255, and -0.3 becomes 0.
			color = math.round(math.saturate(color) * 255.0f);
			return new Rgb24((byte)color.x, (byte)color.y, (byte)color.z);
		}

		public static Rgb24 FromLinear(float3 color)
		{
			return FromSrgb(LinearToSrgb(color));
		}

		public readonly Color32 ToColor32()
		{
			// Alpha is fixed at 255, and FromColor32 discards alpha, so alpha does not survive a
			// round trip.
			return new Color32(r, g, b, 255);
		}

		public static Rgb24 FromColor32(Color32 color)
		{
			return new Rgb24(color.r, color.g, color.b);
		}

		private static float3 SrgbToLinear(float3 color)
		{
			return new (
				SrgbToLinear(color.x),
				SrgbToLinear(color.y),
				SrgbToLinear(color.z)
			);
		}

		private static float3 LinearToSrgb(float3 color)
		{
			return new(
				LinearToSrgb(color.x),
				LinearToSrgb(color.y),
				LinearToSrgb(color.z)
			);
		}

		private static float SrgbToLinear(float value)
		{
			value = math.saturate(value);
			// The sRGB curve is linear below the threshold and a power curve above it. For
			// example, 0.5 gives ((0.5 + 0.055) / 1.055)^2.4 ≈ 0.214.
			if (value <= 0.04045f)
			{
				return (value / 12.92f);
			}
			else
			{
				return math.pow((value + 0.055f) / (1.0f + 0.055f), 2.4f);
			}
		}
		
		private static float LinearToSrgb(float value)
		{
			value = math.saturate(value);
			// This is the inverse of SrgbToLinear, so 0.214 maps back to about 0.5.
			if (value <= 0.0031308f)
			{
				return (value * 12.92f);
			}
			else
			{
				return (1.055f * math.pow(value, (1.0f / 2.4f))) - 0.055f;
			}
		}

		public readonly bool Equals(Rgb24 other)
		{
			return r == other.r && g == other.g && b == other.b;
		}

		public override readonly bool Equals(object obj)
		{
			return obj is Rgb24 other && Equals(other);
		}

		public override readonly int GetHashCode()
		{
			// Each channel gets its own 8-bit range, so different colors give different hashes.
			// For example, (1, 2, 3) packs to 0x010203.
			return (r << 16) | (g << 8) | b;
		}

		public static bool operator ==(Rgb24 left, Rgb24 right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Rgb24 left, Rgb24 right)
		{
			return !left.Equals(right);
		}
		
		public override string ToString()
		{
			return $"{nameof(Rgb24)}({r}, {g}, {b})";
		}
	}
}
