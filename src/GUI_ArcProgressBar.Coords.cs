using UnityEngine;

public partial class GUI_ArcProgressBar
{
	/// <summary>
	/// The point where the ray from the centre at angle degrees (clockwise from the top middle)
	/// meets the edge of the sprite quad, with its uv: 0 is the top middle, 45 the top-right
	/// corner, 90 the right middle and so on.
	/// </summary>
	void getCoords(float angle, out Vector3 vertex, out Vector2 uv)
	{
		float x = Mathf.Sin(angle * Mathf.Deg2Rad);
		float y = Mathf.Cos(angle * Mathf.Deg2Rad);
		// Stretches the direction onto the square [-1, 1] so that the larger side touches the edge.
		float scale = 1.0f / Mathf.Max(Mathf.Abs(x), Mathf.Abs(y));
		x = (x * scale + 1) / 2;
		y = (y * scale + 1) / 2;
		
		vertex = new Vector3(Mathf.Lerp(meshVert.min.x, meshVert.max.x, x), 0, Mathf.Lerp(meshVert.min.z, meshVert.max.z, y));
		uv = new Vector2(Mathf.Lerp(meshUV.min.x, meshUV.max.x, x), Mathf.Lerp(meshUV.min.y, meshUV.max.y, y));
	}
}
