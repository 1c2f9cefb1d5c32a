// Stand-in for Unity's Image Effects (Pro) standard assets: camera components holding the settings the scripts set (nothing is drawn).
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float intensity;
	public float blur;
}

public class ColorCorrectionCurves : MonoBehaviour
{
	// 1 leaves the colours as they are, 0 is grey.
	public float saturation = 1f;
}

public class MotionBlur : MonoBehaviour
{
	public float blurAmount;
}
