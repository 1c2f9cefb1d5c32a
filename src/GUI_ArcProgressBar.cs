/*
 * Draws a cooldown as a fan mesh over the sprite's quad that grows in 45-degree wedges with the
 * current value, and can show the remaining time as m:ss on a child label. Awake captures the
 * quad's bounds and colour, resetAngle rebuilds the single starting wedge, and setting
 * currentValue recomputes the fan and pushes it to the mesh.
 */
using UnityEngine;

public partial class GUI_ArcProgressBar : MonoBehaviour 
{	
	public float maxCooldownValue = 0;
	public int timerSize = 16;
	public bool createVBO {get; set;}
	
	private	Transform label;
	private	Color spriteColor;
	private	Vector3[] verticles;
	private	Vector2[] uvs;
	private	int[] triangles;
	private	Color[] colors;
	private	float angle;
	
	[SerializeField] // We need this variable to be shown in editor despite its non-public
	private bool showTimer_ = true;
	
	public bool showTimer
	{
		get{ return showTimer_;}
		set
		{
			// The label is changed only when it exists and the value actually changes.
			if(label && showTimer_ != value)
			{
				label.gameObject.SetActive(value);
				label.gameObject.GetComponent<SpriteText>().Text = string.Empty;
				label.gameObject.GetComponent<SpriteText>().SetCharacterSize(timerSize);
			}
			showTimer_ = value;
		}
	}
	
	private struct sideCoords<T> 
	{
		public T min, max;
	}
	
	private sideCoords<Vector2> meshUV = new sideCoords<Vector2>();
	private sideCoords<Vector3> meshVert = new sideCoords<Vector3>();
	
	private float currentValue_ = 1;
	public float currentValue
	{ 
		get
		{ return currentValue_; } 
		set 
		{ 
			currentValue_ = value;
			// Any value of zero or less deactivates the whole object.
			gameObject.SetActive(currentValue_ > 0);
			if(currentValue_ > 0)
			{
				if(currentValue_ > maxCooldownValue)
				{
					currentValue_ = maxCooldownValue;
				}
				angleUpdate(currentValue_);
				string stimer = "";
				if(showTimer && label)
				{
					// Seconds are rounded up, so 75.3 shows as 1:16 and 9 shows as 0:09.
					float time = Mathf.CeilToInt(currentValue_);
					int min = (int)(time/60);
					int sec = (int)time%60;
					sec = sec == 60 ? 0 : sec;
					stimer = min.ToString() + ":" + (sec < 10 ? "0" + sec.ToString() : sec.ToString());
					label.GetComponent<SpriteText>().Text = stimer;
				}
			}
			else
			{
				resetAngle();
			}
		} 
	}
	
	void Awake ()
	{
		label = transform.FindChild("Label_Cooldown");
		createVBO = true;
		spriteColor = gameObject.GetComponent<PackedSprite>().color;
		
		Mesh mesh = gameObject.GetComponent<MeshFilter> ().mesh;
		verticles = mesh.vertices;
		uvs = mesh.uv;
		triangles = mesh.triangles;
		
		// The bounds are taken from the opposite corners at indices 0 and 2 of the sprite's mesh.
		meshUV.min = new Vector2 (uvs[0].x, uvs[2].y);
		meshUV.max = new Vector2 (uvs[2].x, uvs[0].y);
		meshVert.min = new Vector3 (verticles[0].x, 0, verticles[2].z);
		meshVert.max = new Vector3 (verticles[2].x, 0, verticles[0].z);
		resetAngle();
		showTimer = showTimer_;
	}
	
	public void resetAngle()
	{
		// The starting fan is a single triangle made of the centre, the midpoint of the max-z
		// edge, and the max corner.
		verticles	= new Vector3[] { (meshVert.min + meshVert.max) / 2, 
			new Vector3((meshVert.min.x + meshVert.max.x) / 2, 0, meshVert.max.z) , 
			new Vector3(meshVert.max.x, 0, meshVert.max.z) };
		
		uvs = new Vector2[] {(meshUV.min + meshUV.max) / 2, 
			new Vector2((meshUV.min.x + meshUV.max.x) / 2, meshUV.max.y) , 
			new Vector2(meshUV.max.x, meshUV.max.y) };
		
		triangles = new int[] { 0, 1, 2 };
		colors = new Color[]{spriteColor, spriteColor, spriteColor};
	}
	
	void angleUpdate(float newValue)
	{
		// count is the number of wedges the angle needs: with maxCooldownValue 10 and value 2.5,
		// the angle is 90 and count is 3. A fan with more wedges than that is rebuilt from the
		// reset state, missing wedges are added at each next 45-degree step, and the last vertex
		// is then moved to the exact angle.
		angle = newValue * 360.0f / maxCooldownValue;
		int count = (int)(angle / 45.0f) + 1;
		if(count < verticles.Length - 2)
		{
			resetAngle();
		}
		for(int i = verticles.Length - 2; i < count; i++)
		{
			addTriangles( (i + 1) * 45 );
		}
		getCoords(angle, out verticles[verticles.Length - 1], out uvs[uvs.Length - 1]);
		
		// resetAngle and addTriangles only change the arrays; the mesh itself is rewritten only
		// here.
		if (createVBO)
		{
			Mesh mesh = gameObject.GetComponent<MeshFilter> ().mesh;
			mesh.Clear ();
			mesh.vertices = verticles;
			mesh.uv = uvs;
			mesh.triangles = triangles;
			mesh.colors = colors;
		}
	}
	
	void addTriangles(float angle)
	{
		// Each call adds one vertex, uv and colour, plus one triangle fanning from centre vertex 0
		// to the previous and new vertices; with len 4, the triangle array grows to 6 indices.
		int len = verticles.Length + 1;
		System.Array.Resize(ref verticles, len);
		System.Array.Resize(ref uvs, len);
		getCoords(angle, out verticles[len - 1], out uvs[len - 1]);
		
		System.Array.Resize(ref colors, len);
		colors[len - 1] = spriteColor;
		
		System.Array.Resize(ref triangles, (len - 2) * 3);
		triangles[triangles.Length - 3] = 0;
		
		triangles[triangles.Length - 2] = len - 2;
		triangles[triangles.Length - 1] = len - 1;
	}
}
