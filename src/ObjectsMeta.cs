/*
 * Plain data holders for tower, unit and enemy descriptions, gathered into three lists on
 * ObjectsMeta. A tower carries damage, speed, cost, effect percentages and durations, a build
 * order, menu icon and circle types, and ghost offsets. Units and enemies carry damage, health,
 * and physical and magic resistance; enemies also add penalty, reward, speed and a portrait path.
 */
using System.Collections.Generic;
using CircleType = GUI_Build_Landmark_MenuButton.CircleType;
using ButtonType = GUI_Build_Landmark_MenuButton.ButtonType;


public class ObjectsMeta
{
    /// <summary>
    /// The lists start empty rather than null.
    /// </summary>
    public List<TowerDescript> towers = new List<TowerDescript>();

    public List<UnitDescript> units = new List<UnitDescript>();
    
    public List<EnemyDescript> enemies = new List<EnemyDescript>();
}




public class TowerDescript
{
    public string name;
	
	public DamageRange damage;
	
	public float speed;
		
	public float speedNumeric; 
	
	public int cost;
		
	public float buffDuration;

    public DamageRange poisonDamage;
	
	public float poisonDuration;

	public float icePercent;
	
	public float iceDuration;
	
	public float corruptionPercent;

    public float slowPercent;

    public ButtonType buttonIcon;

    public CircleType circleType;

    public List<string> buildOrder;


    //ghost offset
    public float ghostOffsetX = 0;
    public float ghostOffsetY = 0;
    public float ghostOffsetZ = 0;
}



public class UnitDescript
{
	public string name;
	
	public DamageRange damage;

    public DamageRange damageRanged;

    public int health;
	
	public float resistPhys;
	
	public float resistMag;
}




public class EnemyDescript
{
	public string name;
	
	public DamageRange damage;
	
	public DamageRange damageRanged;
	
	public int health;
	
	public int penalty;
	
	public int reward;
	
	public float speed;
	
	public float resistPhys;
	
	public float resistMag;
	
	public string portraitPath;
}
