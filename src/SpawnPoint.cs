/*
 * Holds an editor-assigned chain of waypoints for a spawn point, measures the path along them and
 * draws it in the scene view with a cube at the spawn position.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public Transform[] waypoints;
    
    /// <summary>
    /// Sums straight segment lengths between consecutive waypoints and stops at the first null
    /// entry. For example, points (0,0,0), (3,4,0), (3,4,12) give 5 + 12 = 17, and fewer than two
    /// points give 0.
    /// </summary>
    public float trackLength
    {
        get
        { 
            float result = 0;
            
            if(waypoints != null && waypoints.Length > 1)
            {
                for(int i = 1; i < waypoints.Length; ++i)
                {
                    if(waypoints[i-1] == null || waypoints[i] == null)
                    {
                        break;
                    }
                    result += (waypoints[i].position - waypoints[i-1].position).magnitude;
                }
            }
            
            return result;
        }
    }
    
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawCube(transform.position, new Vector3(4,4,4));
        
        if(waypoints != null && waypoints.Length > 1)
        {
            for(int i = 1; i < waypoints.Length; ++i)
            {
                if(waypoints[i-1] == null || waypoints[i] == null)
                {
                    break;
                }
                Gizmos.DrawLine(waypoints[i-1].position, waypoints[i].position);
            }
        }
    }
}
