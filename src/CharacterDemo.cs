/*
 * Runs a demo menu for unit prefabs, drawn under this object's screen position. The menu spawns
 * one unit at a fixed point, switches its state, kills it or removes it. Only one unit exists at a
 * time, held in unit. Each spawn button creates its prefab when unit is null and otherwise removes
 * whatever unit is present, so switching types takes two clicks. Update keeps the live unit facing
 * lookAt.
 */
using UnityEngine;
using System.Linq;

public class CharacterDemo : MonoBehaviour
{
    /// <summary>
    /// Width of each spawn button; the action row uses its own fixed width of 45.
    /// </summary>
    private const float btnWidth = 150;
    private const float btnHeight = 25;
    /// <summary>
    /// Target the live unit is turned toward every frame; it must be set whenever a unit exists,
    /// because Update reads it without a check.
    /// </summary>
    public GameObject lookAt;
    /// <summary>
    /// Screen-space position of this object from the GUI camera; x anchors every button, and y
    /// feeds the next OnGUI call's top row.
    /// </summary>
    Vector3 menuPosition;

    /// <summary>
    /// Camera found by the GUICamera tag in Start; OnGUI uses it to project this object and to read
    /// the screen height.
    /// </summary>
    Camera camera;

    /// <summary>
    /// Fixed world point where every spawned unit is placed.
    /// </summary>
    private Vector3 spawnPosition;
    /// <summary>
    /// The single demo unit, or null when none is shown; the action buttons do nothing while it is
    /// null.
    /// </summary>
    private HumanBase unit;
    /// <summary>
    /// Prefabs, one per spawn button with the same label, each passed to UnitsLayer.SpawnUnit.
    /// </summary>
    public GameObject archer;
    public GameObject fatpeasant;
    public GameObject icarus;
	public GameObject peasant;
	public GameObject soldier;
	public GameObject bearer;
	public GameObject cleric;
	public GameObject fairyboy;
	public GameObject knight;
	public GameObject mage;
	public GameObject musketeer;
	public GameObject berserker;
	public GameObject paladin;
	public GameObject banshee;
	public GameObject deatharchers;
	public GameObject deathknight;
	public GameObject hellboy;
	public GameObject sceleton1;
	public GameObject sceleton2;
	public GameObject sceleton3;
	public GameObject druid;
	public GameObject summoner;

    /// <summary>
    /// Set back to 1 each time a spawn button creates a unit.
    /// </summary>
    private int rotationIndex = 1;

    void Start()
    {
        // An object tagged GUICamera that carries a Camera must exist when Start runs, or reading
        // .camera throws.
        camera = GameObject.FindGameObjectWithTag("GUICamera").camera;
        spawnPosition = new Vector3(400, 155, 155);
    }

    void Update()
    {
        // Re-aims the unit every frame, so it keeps facing lookAt even if either one moves.
        if (unit != null) unit.LookAt(lookAt.transform.position);
    }    

    /// <summary>
    /// OnGUI can run several times per frame for layout and repaint events, and each call redraws
    /// and tests every button; a click reports true in only one of those calls.
    /// </summary>
    void OnGUI()
    {
        // menuPosition is read before the next line refreshes it, so each call lays out from the
        // previous call's y (zero on the first call). WorldToScreenPoint counts y up from the
        // bottom while GUI rects count down from the top, hence the subtraction.
        float nextY = camera.GetScreenHeight() - menuPosition.y;
        menuPosition = camera.WorldToScreenPoint(transform.position);

        GUI.backgroundColor = Color.white;
        GUI.color = Color.white;
        // BUTTONS

        nextY += 50;

        // Action row: five 45-wide buttons side by side at x offsets 0, 45, 90, 135 and 180,
        // placed 50 below the anchor.
        if (GUI.Button(new Rect(menuPosition.x, nextY, 45, btnHeight), "Run")) 
            if (unit != null) unit.changeState(HumanBase.UnitState.Run, true);

        // The Idle label maps to WaitingForOpponent, the same state every spawned unit is put in.
        if (GUI.Button(new Rect(menuPosition.x + 45, nextY, 45, btnHeight), "Idle")) 
            if (unit != null) unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);

        if (GUI.Button(new Rect(menuPosition.x + 90, nextY, 45, btnHeight), "Fight")) 
            if (unit != null) unit.changeState(HumanBase.UnitState.Fight, true);

        if (GUI.Button(new Rect(menuPosition.x + 135, nextY, 45, btnHeight), "Cast"))
            if (unit != null) unit.changeState(HumanBase.UnitState.Cast, true);

        if (GUI.Button(new Rect(menuPosition.x + 180, nextY, 45, btnHeight), "Die")) 
        {
            if (unit != null)
            {
                // Kills through the damage path rather than DestroyUnit, with one million
                // Unresistable damage and the unit as its own source. The reference is then
                // dropped at once, so the next spawn click creates a new unit instead of removing
                // this one.
                unit.Damage(unit, 1000000, HumanBase.DamageType.Unresistable, HumanBase.DamageTypeExt.Default, 0, true);
                unit = null;
            }
        }

        // Spawn buttons start 35 below the action row and stack 35 apart; with 25-high buttons
        // this leaves a 10-pixel gap.
        nextY += 35;

        // Spawn toggle: with no unit it spawns archer; with any unit, even of another type, it
        // only removes that unit. For example, with a mage shown, the first click removes the mage
        // and a second click spawns the archer.
        if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "archer"))
        {
            if (unit == null)
            {
                rotationIndex = 1;
                // changeState is called on the result right away, so SpawnUnit must return a unit
                // for every assigned prefab.
                unit = UnitsLayer.instance.SpawnUnit(archer, spawnPosition, false);
                unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
            }
            else
            {
                // Clearing the field after DestroyUnit lets the next click of any spawn button
                // create a fresh unit.
                unit.DestroyUnit();
                unit = null;
            }
        }
        nextY += 35;

        // Same toggle for fatpeasant; the twenty-two spawn blocks differ only in label and prefab
        // field.
        if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "fatpeasant"))
        {
            if (unit == null)
            {
                rotationIndex = 1;
                unit = UnitsLayer.instance.SpawnUnit(fatpeasant, spawnPosition, false);
                unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
            }
            else
            {
                unit.DestroyUnit();
                unit = null;
            }
        }
        nextY += 35;

        if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "icarus"))
        {
            if (unit == null)
            {
                rotationIndex = 1;
                unit = UnitsLayer.instance.SpawnUnit(icarus, spawnPosition, false);
                unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
            }
            else
            {
                unit.DestroyUnit();
                unit = null;
            }
        }
        nextY += 35;

        if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "peasant"))
        {
            if (unit == null)
            {
                rotationIndex = 1;
                unit = UnitsLayer.instance.SpawnUnit(peasant, spawnPosition, false);
                unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
            }
            else
            {
                unit.DestroyUnit();
                unit = null;
            }
        }
        nextY += 35;

        if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "soldier"))
        {
            if (unit == null)
            {
                rotationIndex = 1;
                unit = UnitsLayer.instance.SpawnUnit(soldier, spawnPosition, false);
                unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
            }
            else
            {
                unit.DestroyUnit();
                unit = null;
            }
        }
        nextY += 35;

        if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "bearer"))
        {
            if (unit == null)
            {
                rotationIndex = 1;
                unit = UnitsLayer.instance.SpawnUnit(bearer, spawnPosition, false);
                unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
            }
            else
            {
                unit.DestroyUnit();
                unit = null;
            }
        }
        nextY += 35;

		// Adding a unit type takes a new prefab field plus one more block like this, placed where
		// its button should appear in the stack.
		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "cleric"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(cleric, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "fairyboy"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(fairyboy, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "knight"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(knight, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		// This tenth spawn entry sits at the anchor y plus 85 plus 9 times 35, which is 400 below
		// the anchor.
		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "mage"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(mage, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "musketeer"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(musketeer, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;


		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "berserker"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(berserker, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "paladin"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(paladin, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "banshee"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(banshee, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "deatharchers"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(deatharchers, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "deathknight"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(deathknight, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "hellboy"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(hellboy, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "sceleton1"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(sceleton1, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "sceleton2"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(sceleton2, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "sceleton3"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(sceleton3, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "druid"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(druid, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;

		// Last of the twenty-two entries, at 85 plus 21 times 35, which is 820 below the anchor;
		// the column needs about 845 pixels of height to stay on screen.
		if (GUI.Button(new Rect(menuPosition.x, nextY, btnWidth, btnHeight), "summoner"))
		{
			if (unit == null)
			{
				rotationIndex = 1;
				unit = UnitsLayer.instance.SpawnUnit(summoner, spawnPosition, false);
				unit.changeState(HumanBase.UnitState.WaitingForOpponent, true);
			}
			else
			{
				unit.DestroyUnit();
				unit = null;
			}
		}
		nextY += 35;
	}

}
