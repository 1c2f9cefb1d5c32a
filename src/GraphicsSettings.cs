/*
 * On Awake, removes layer 19 from the attached camera's culling mask so the camera stops rendering
 * it.
 */
using UnityEngine;

public class GraphicsSettings : MonoBehaviour
{
    private void Awake()
    {
        camera.cullingMask &= ~(1 << 19);
    }
}
