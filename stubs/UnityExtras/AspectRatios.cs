// Stand-in for the community AspectRatios helper: names the screen's aspect ratio from Screen.width and Screen.height.
using System;
using UnityEngine;

public enum AspectRatio
{
	Aspect4by3,
	Aspect3by2,
	Aspect16by10,
	Aspect5by3,
	Aspect16by9,
}

public static class AspectRatios
{
	static readonly float[] ratios = { 4f / 3f, 3f / 2f, 16f / 10f, 5f / 3f, 16f / 9f };

	// The named ratio nearest to the long side over the short side, in either orientation.
	public static AspectRatio GetAspectRatio()
	{
		float ratio = (float)Math.Max(Screen.width, Screen.height) / Math.Max(1, Math.Min(Screen.width, Screen.height));
		int best = 0;
		for (int i = 1; i < ratios.Length; i++)
			if (Math.Abs(ratios[i] - ratio) < Math.Abs(ratios[best] - ratio))
				best = i;
		return (AspectRatio)best;
	}
}
