/*
 * Scrolls a material's texture along direction over time and reapplies alpha and tiling scale
 * every frame. For example, time 10 and speed 0.7 give 1.05; with direction.x 1, the offset wraps
 * to 0.05.
 */
using UnityEngine;

public class MobileWater : MonoBehaviour
{
    public Vector2 direction;
    public float speed = 0.7f;
    public float alpha = 0.5f;
    public float waveScale = 3.0f;

    void Start()
    {
    }

    void Update()
    {
        float moveAmount = Time.time * speed * 0.15f;
        gameObject.renderer.material.mainTextureOffset = new Vector2((moveAmount * direction.x) % 1, (moveAmount * direction.y) % 1);

        Color newColor = gameObject.renderer.material.color;
        newColor.a = alpha;
        gameObject.renderer.material.color = newColor;

        gameObject.renderer.material.mainTextureScale = new Vector2(waveScale, waveScale);
    }
}
