/*
 * Turns touch and mouse input into zoom, scroll and click events each frame. A two-finger pinch
 * takes priority: it zooms the Zoom component and skips all mouse handling that frame, including
 * the wheel. Otherwise a held button drags the view by its per-frame movement, and a second press
 * close in time and space raises onDoubleClick. Letting go after moving far enough raises
 * onEndScroll. zoomMod and scrollMod are static, so every instance shares them.
 */
using System;
using UnityEngine;

public class InputController : MonoBehaviour 
{
    /// <summary>
    /// Seconds allowed between two presses for them to count as a double click.
    /// </summary>
    const float doubleClickTime = 0.25f;
    /// <summary>
    /// Maximum screen-pixel distance between those two presses.
    /// </summary>
    const float doubleClickDistance = 25f;

    public System.Action onStartScroll;
    public System.Action onEndScroll;
    public System.Action<float> onZoom;
    public System.Action onDoubleClick;

    public bool isInput = true;

    /// <summary>
    /// Pixels the pointer must travel between press and release for the release to raise
    /// onEndScroll.
    /// </summary>
    public float tapAccuracy = 15f;

    private float lastDistance;

    private Vector3 firstMouseCoord;
    private Vector3 currentMouseCoord;
    private Vector3 diffMouseScroll;

    private bool isTap;

    private Zoom zoom;

    public static float zoomMod = 1f;
    public static float scrollMod = 1f;

    private float prevMouseDownTime = -1f;
    private Vector3 prevMouseDownPosition = Vector3.zero;

    void Start()
    {
        // Found once here; later pinch and drag calls assume the scene contains a Zoom component.
        zoom = FindObjectOfType(Type.GetType("Zoom")) as Zoom;
        if( AspectRatios.GetAspectRatio() == AspectRatio.Aspect3by2 )
        {
            zoomMod = 2.5f;
        }
    }

    /// <summary>
    /// Returns true whenever exactly two touches are down, even if neither moved, so Update treats
    /// the frame as a pinch.
    /// </summary>
    private bool checkPinch()
    {
        if( Input.touchCount != 2 )
        {
            lastDistance = 0;
            return false;
        }

        if( Input.touches[0].phase != TouchPhase.Moved && Input.touches[1].phase != TouchPhase.Moved 
        )
        {
            lastDistance = 0;
            return true;
        }

        var touches = Input.touches;
        // Used only to skip frames where the finger spacing is unchanged from the last applied
        // pinch.
        float distancefrommean = Vector2.Distance( touches[0].position, touches[1].position ) ;
        if( distancefrommean == lastDistance )
        {
            return true;
        }

        Vector3 currentDist = touches[1].position-touches[0].position;
        // Rebuilds last frame's spacing by subtracting each touch's deltaPosition. For example,
        // spacing growing from 100 to 120 px gives mod 20, so changeZoom(-20 * zoomMod): spreading
        // the fingers passes a negative value.
        Vector3 prevDist = ( touches[1].position-touches[1].deltaPosition ) - ( touches[0].position-touches[0].deltaPosition );
        float mod = (currentDist.magnitude - prevDist.magnitude);
        zoom.changeZoom(-1f*mod*zoomMod);
        lastDistance = distancefrommean;
        return true;
    }

    void Update()
    {
        if(!isInput) return;

        if( checkPinch() )
        {
            isTap = false;
            return;
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Every press is recorded, so a third quick press also counts as a double click.
                // For example, presses at 0, 0.2 and 0.4 s fire the callback twice.
                if ( Time.time <= prevMouseDownTime + doubleClickTime
                    && Vector3.Distance(prevMouseDownPosition, Input.mousePosition) <= doubleClickDistance )
                {
                    if(onDoubleClick != null)
                    {
                        onDoubleClick();
                    }
                }

                prevMouseDownTime = Time.time;
                prevMouseDownPosition = Input.mousePosition;
            }

            if (Input.GetMouseButton(0))
            {
                // isTap tracks whether a hold is in progress. The first held frame only records
                // positions and raises onStartScroll, even for a plain tap.
                if(!isTap)
                {
                    isTap = true;
                    firstMouseCoord = Input.mousePosition;
                    currentMouseCoord = Input.mousePosition;
                    
                    if(onStartScroll != null) 
                    {
                        onStartScroll();
                    }
                }
                else
                {
                    // Movement since the previous frame, not since the press. This keeps drag
                    // scrolling incremental.
                    diffMouseScroll = Input.mousePosition - currentMouseCoord;
                    diffMouseScroll *= scrollMod;
                    
                    if(diffMouseScroll.x != 0 || diffMouseScroll.y != 0)
                    {
                        zoom.addScroll(diffMouseScroll.x, diffMouseScroll.y);
                    }
                    currentMouseCoord = Input.mousePosition;
                    
                }
            }
            else
            {
                if (isTap)
                {
                    isTap = false;
                    
                    // Compares the press point with the last position seen while held. A short tap
                    // ends without onEndScroll.
                    if (Vector3.Distance(firstMouseCoord, currentMouseCoord) > tapAccuracy)
                    {
                        if(onEndScroll != null)
                        {
                            onEndScroll();
                        }
                    }
                }
            }
        }

        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            if (onZoom != null)
            {
                // Wheel forward passes a negative zoom amount and wheel back a positive one, each
                // 20 scaled by zoomMod.
                onZoom(-20f * zoomMod);
            }
        }

        if (Input.GetAxis("Mouse ScrollWheel") < 0 )
        {
            if (onZoom != null)
            {
                onZoom(20f * zoomMod);
            }
        }
    }
}
