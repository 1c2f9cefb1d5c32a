/*
 * Moves an enemy back along its spawn point's waypoint chain by a given distance, then queues the
 * remaining waypoints and sets the enemy running. Teleport mode places the enemy there at once;
 * Fear mode adds that spot as its first destination. The enemy's place on the chain comes from its
 * two nearest waypoints, with the higher index taken as the waypoint ahead.
 */
using UnityEngine;

public class TeleportEffect 
{
	public enum TeleportMode 
	{ 
		Teleport, 
		Fear 
	};
	
	TeleportMode mode;
	
	public TeleportEffect(TeleportMode newMode)
	{
		mode = newMode;
	}
	
	public void teleportUnit(HumanBase unit, float distance = 0, bool stopFighting = true)
	{
		if( unit.State == HumanBase.UnitState.Die )
			return;
		
		if(stopFighting)
		{
			unit.stopFighting( true );		
		}
		setNewPathToEnemy(unit, distance);
	}
	
	void setNewPathToEnemy(object enemyObject, float distance)
	{
		EnemyBase enemy = enemyObject as EnemyBase;
		SpawnPoint SP = enemy.ParentDivision.spawnPoint;
		int nextWaypointID = 0;
		int minIDDistance = getMinimumDistanceExcept(enemy.transform.position, SP);
		// The second-nearest search ignores the nearest point; for example, nearest 4 and next 3
		// give nextDestination 4. When the nearest is 0, the result is 1.
		int minIDDistanceExceptLast = minIDDistance == 0 ? 1 : getMinimumDistanceExcept(enemy.transform.position, SP, minIDDistance);
		int nextDestination = Mathf.Max(minIDDistance, minIDDistanceExceptLast);
		
		enemy.ResetDestination();
		
		Vector3 firstPosition = getFirstPosition(distance, enemy.transform.position, SP, nextDestination, out nextWaypointID);
		if(mode == TeleportMode.Teleport)
			enemy.transform.position = firstPosition;
		else
			enemy.AddDestination(firstPosition);
		
		for( int i = nextWaypointID; i < SP.waypoints.Length; i++ )
			enemy.AddDestination( SP.waypoints[ i ].position );

		enemy.changeState(HumanBase.UnitState.Run, true);
        enemy.isParalyze = enemy.isParalyze;
	}
	
	private Vector3 getFirstPosition(float teleportDistance, Vector3 currentPosition, SpawnPoint SP, int nextDestination, out int nextWaypointID)
	{		
		int prevNextWaypointID = nextDestination - 1;
		// The remaining distance is spent one segment at a time going backwards. For example,
		// distance 100 with 30 to waypoint 3 leaves 70; segment 3-2 of 50 leaves 20; segment 2-1
		// of 40 leaves -20, which returns the midpoint of 1-2 with nextWaypointID 2.
		float teleportDistanceBuffer = teleportDistance - Vector3.Distance( currentPosition, SP.waypoints[prevNextWaypointID].position );
		
		for(var i = prevNextWaypointID; i > 0; i--)
		{
			prevNextWaypointID = i - 1;
			teleportDistanceBuffer -= Vector3.Distance(SP.waypoints[prevNextWaypointID].position, SP.waypoints[i].position);
			if(teleportDistanceBuffer <= 0)
			{
				var distanceBetweenWaypoints = Vector3.Distance(SP.waypoints[prevNextWaypointID].position, SP.waypoints[i].position);
				nextWaypointID = i;
				return Vector3.Lerp(SP.waypoints[prevNextWaypointID].position, SP.waypoints[i].position, Mathf.Abs(teleportDistanceBuffer) / distanceBetweenWaypoints);
			}
		}
		// A distance longer than the whole route back lands on waypoint 0, and the path resumes
		// from waypoint 1.
		nextWaypointID = 1;
		return SP.waypoints[0].position;
	}
	
	private int getMinimumDistanceExcept(Vector3 position, SpawnPoint SP, int? exceptPoint = null)
	{
		int currentMinID = 0;
		float currentMinDistance = Vector3.Distance(position, SP.waypoints[0].position);
		float distance = 0;
		for( var i = 0; i < SP.waypoints.Length; i++ )
		{
			distance = Vector3.Distance(position, SP.waypoints[i].position);
			// Strict less-than keeps the lower index on ties; exceptPoint is skipped only when it
			// would become the new minimum.
			if(distance < currentMinDistance)
			{    if(exceptPoint != null && (int)exceptPoint == i)
					continue;
				currentMinDistance = distance;
				currentMinID = i;
			}
		}
		return currentMinID;
	}	
}
