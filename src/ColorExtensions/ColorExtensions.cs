using UnityEngine;

namespace ColorExtensions {
public static class ColorExtension {
	/// <summary>
	/// hue goes from 0 to 255 (callers pass Random.Range (0, 255)); saturation and brightness go
	/// from 0 to 1. Alpha is kept.
	/// </summary>
	public static Color WithHSV(this Color color, float hue, float saturation, float brightness) {
		return Color.HSVToRGB (hue / 255f, saturation, brightness).WithAlpha (color.a);
	}

	public static Color WithBrightness(this Color color, float brightness) {
		float h, s, v;
		Color.RGBToHSV (color, out h, out s, out v);
		return Color.HSVToRGB (h, s, brightness).WithAlpha (color.a);
	}

	public static Color WithAlpha(this Color color, float alpha) {
		return new Color (color.r, color.g, color.b, alpha);
	}

	/// <summary>
	/// Mixes every channel toward other: 0 gives this color, 1 gives other.
	/// </summary>
	public static Color AlphaMixedWith(this Color color, float amount, Color other) {
		return new Color (color.r + (other.r - color.r) * amount,
		                  color.g + (other.g - color.g) * amount,
		                  color.b + (other.b - color.b) * amount,
		                  color.a + (other.a - color.a) * amount);
	}
}
}
