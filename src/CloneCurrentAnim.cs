using UnityEngine;

/// <summary>
/// Mirrors the tower's current animation frame onto this object's PackedSprite, so towerBase must
/// be assigned before Start.
/// </summary>
public class CloneCurrentAnim : MonoBehaviour {
    public TowerBase towerBase;
	// Use this for initialization
	void Start () {
        towerBase.onFrameChanged += OnFrameChanged;
	}
    /// <summary>
    /// Unsubscribes so the tower does not keep calling into a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        towerBase.onFrameChanged -= OnFrameChanged;
    }
	
	// Update is called once per frame
	void Update () {

	}

    void OnFrameChanged(SpriteBase sprite, int frame)
    {
        GetComponent<PackedSprite>().SetFrame(sprite.GetComponent<PackedSprite>().GetCurAnim().name, frame);
    }
}
