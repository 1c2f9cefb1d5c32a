/*
 * Answers whether a world position lies above road geometry by casting a ray straight down, up to
 * 1000 units, against the road layer mask. One lazily created shared instance reads that mask from
 * game settings once.
 */
using UnityEngine;

public class NavigationSystem
{
    private LayerMask roadLayer_;
    private static NavigationSystem instance_ = null;

    public NavigationSystem()
    {
        roadLayer_ = GameSettings.instance.roadLayer;        
    }

    public static NavigationSystem instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new NavigationSystem();
            }
            return instance_;
        }
    }

    public bool IsOnTheRoad(Vector3 position)
    {
        Ray ray = new Ray(position, -Vector3.up);
        UnityEngine.RaycastHit hit;
        return Physics.Raycast(ray, out hit, 1000, roadLayer_);
    }
}
