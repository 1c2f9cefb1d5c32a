/*
 * Builds, recycles and tracks tower objects on the Placeholder components found under this object.
 * createTower takes a pooled "TowerMock" object and dresses it from a template by copying sprites,
 * adding one matching tower component and optional BuildOrder and AsyncLoadableObject, and cloning
 * selected template children. resetTower, handed to the pool, strips these additions again. Start
 * must run before building or enumerating, since it fills placeholders_ and creates the pool. A
 * placeholder counts as holding a tower when its first child has TowerBase, and
 * saveState/loadState snapshot every placeholder's own state keyed by the placeholder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Placeholders : MonoBehaviour
{
	public GameObject buildEffect;
	public GameObject sellEffect;
	public GameObject upgradeEffect;

	/// <summary>
	/// Created in Start with one slot per placeholder, and given resetTower as its callback.
	/// </summary>
	private ObjectsPool pool_;

	/// <summary>
	/// Gathered once in Start, so placeholders added under this object later are not built on,
	/// saved or enumerated.
	/// </summary>
	private Placeholder[] placeholders_;

	/// <summary>
	/// Keys are the live Placeholder components, so a snapshot can only be restored onto the same
	/// scene objects.
	/// </summary>
	public class PlaceholdersState
	{
		public Dictionary<Placeholder, Placeholder.PlaceholderState> placeholders {get; set;}
	}

	static Placeholders instance_ ;
	public static Placeholders instance
	{
		get
		{
			// Found once by the object name "Placeholders" and cached, so the scene needs an
			// object with that exact name carrying this component.
			if (instance_ == null)
			{
				var go = GameObject.Find("Placeholders") ;
				instance_ = go . GetComponent<Placeholders>() ;
			}
			
			return instance_;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		placeholders_ = transform.GetComponentsInChildren<Placeholder>();
		pool_= new ObjectsPool(placeholders_.Length, 1, "GameObjects/TowerMock", new Vector3(), resetTower);
		pool_.cooldown = true ;
	}

	public PlaceholdersState saveState()
	{
		var state = new PlaceholdersState();
		state.placeholders = new Dictionary<Placeholder, Placeholder.PlaceholderState>();
		foreach (var p in placeholders_)
		{
			// Each key is a distinct component from GetComponentsInChildren, so Add never meets a
			// duplicate key here.
			state.placeholders.Add(p, p.saveState());
		}
		
		return state;
	}

	public void loadState(PlaceholdersState state)
	{
		// A null state restores nothing, and placeholders absent from the dictionary keep whatever
		// state they have.
		if (state == null) return;
		
		foreach (var p in state.placeholders)
		{
			p.Key.loadState(p.Value);
		}
	}
	
	/// <summary>
	/// Undoes what createTower(GameObject, Vector3) added, so the next build from the pool starts
	/// from a bare mock object. DestroyImmediate removes each component at once rather than at the
	/// end of the frame, so a reused object never carries the old component beside a newly added
	/// one.
	/// </summary>
	void resetTower(GameObject go)
	{
		go.name = "MockTower" ;
		go.transform.parent = PoolsAggregator.instance.transform ;

		var dt = go.GetComponent<DamageTower>();
		var mt = go.GetComponent<MortarTower>();
		var at = go.GetComponent<ArtilleryTower>();
		var nt = go.GetComponent<NapalmTower>();
		var lt = go.GetComponent<LightningTower>();
		var ut = go.GetComponent<UnitsTower>();
		var ct = go.GetComponent<CastTower>();
		var demT = go.GetComponent<DemonessTower>();
		var iceT = go.GetComponent<IceMageTower>();
		var poisonT = go.GetComponent<PoisonMageTower>();
		var shpT = go.GetComponent<ShapeshifterTower>();

		var bo = go.GetComponent<BuildOrder>();

		var sprites = go.transform.GetComponentsInChildren<PackedSprite>();
		var alo = go.GetComponent<AsyncLoadableObject> ();
		if (alo != null)
		{
			GameObject.DestroyImmediate(alo) ;
		}
		
		foreach (var s in sprites)
		{
			s.Clear();
			var c = s.gameObject.GetComponent<CloneCurrentAnim>();
			if (c != null)
			{
				GameObject.DestroyImmediate(c);
			}
		}
		
		if (bo != null)
		{
			GameObject.DestroyImmediate(bo);
		}
		
		// Only the first match is removed, mirroring createTower, which adds exactly one tower
		// component. GetComponent<DamageTower> also returns subclasses such as PoisonMageTower, so
		// the subclass checks sit ahead of dt.
		if (ut != null)
		{
			GameObject.DestroyImmediate(ut);
		}
		else if (at != null)
		{
			GameObject.DestroyImmediate(at);
		}
		else if (nt != null)
		{
			GameObject.DestroyImmediate(nt);
		}
		else if (lt != null)
		{
			GameObject.DestroyImmediate(lt);
		}
		else if (iceT != null)
		{
			GameObject.DestroyImmediate(iceT);
		}
		else if (poisonT != null)
		{
			GameObject.DestroyImmediate(poisonT);
		}
		else if (mt != null)
		{
			GameObject.DestroyImmediate(mt);
		}
		else if (dt != null)
		{
			GameObject.DestroyImmediate(dt);
		}
		else if (demT != null)
		{
			GameObject.DestroyImmediate(demT);
		}
		else if (ct != null)
		{
			GameObject.DestroyImmediate(ct);
		}
		else if (shpT != null)
		{
			GameObject.DestroyImmediate(shpT);
		}
		
		// The "extra" child holds the template children cloned by createTower. Destroy is deferred
		// to the end of the frame, so the child count stays fixed while this loop walks the
		// indices.
		var extra = go.transform.FindChild("extra");
		if (extra != null)
		{
			for (int i = 0; i < extra.transform.GetChildCount(); ++i)
			{
				var childGo = extra.transform.GetChild(i).gameObject;
				Destroy(childGo);
			}
		}
	}
	
	/// <summary>
	/// Resolves the template with towerByName and builds at the placeholder through the GameObject
	/// overload.
	/// </summary>
	public GameObject createTower(string templateName, GameObject placeholder)
	{
		var template = towerByName(templateName);
		var newOb = createTower(template, placeholder);
		newOb.transform.parent = placeholder.transform ;

		return newOb ;
	}

	public GameObject createTower(GameObject template, GameObject placeholder)
	{
		var pos = placeholder.transform.position;
		// Lifts the build point by one depthCorrectionStep on y; a placeholder at (2, 0, 5) with a
		// step of 0.1 builds at (2, 0.1, 5).
		var buildPosition = new Vector3(pos.x,
		                                pos.y + GameSettings.instance.depthCorrectionStep, 
		                                pos.z);
		var newOb = createTower(template, buildPosition);
		newOb.transform.parent = placeholder.transform ;

		return newOb ;
	}

	/// <summary>
	/// Unlike the placeholder overloads, this leaves the new object's parent unchanged.
	/// </summary>
	public GameObject createTower(string towerName, Vector3 position)
	{
		var template = towerByName(towerName);
		return createTower(template, position);
	}

	/// <summary>
	/// Core builder: every other overload ends here. The object comes from the pool, so its
	/// collider is re-enabled and its name is taken from the template.
	/// </summary>
	public GameObject createTower(GameObject template, Vector3 position)
	{
		var newOb = pool_.getGameObject();
		newOb.transform.position = position;
		newOb.name = template.name;
		if (newOb.collider)
		{
			newOb.collider.enabled = true;
		}
		
		var templateMeta = template.GetComponent<TowerMeta>();
		var newSprites = Utils.copySprites(newOb, template);
		// TowerMeta splits the copied sprites by name: rotatable ones drive the SuperSprite, and
		// driven ones get a CloneCurrentAnim further down.
		var animatableSprites = newSprites.Where(x=>templateMeta.rotatableSprites.Contains(x.name)).ToList();
		var drivenSprites = newSprites.Where(x=>templateMeta.drivenSprites.Contains(x.name)).ToList();
		var superSprite = newOb.transform.GetComponentInChildren<SuperSprite>();
		superSprite.initFromSprites(animatableSprites);

		var dt = template.GetComponent<DamageTower>();
		var mt = template.GetComponent<MortarTower>();
		var at = template.GetComponent<ArtilleryTower>();
		var nt = template.GetComponent<NapalmTower>();
		var lt = template.GetComponent<LightningTower>();
		var it = template.GetComponent<UnitsTower>();
		var ct = template.GetComponent<CastTower>();
		var demT = template.GetComponent<DemonessTower>();
		var iceT = template.GetComponent<IceMageTower>();
		var poisonT = template.GetComponent<PoisonMageTower>();
		var shpT = template.GetComponent<ShapeshifterTower>();

		var bo = template.GetComponent<BuildOrder>();
		var alo = template.GetComponent<AsyncLoadableObject> ();
		
		// Exactly one tower component is added and the first match wins. Because
		// GetComponent<DamageTower> also matches subclasses such as PoisonMageTower, every
		// subclass check must stay ahead of dt.
		if (it != null)
		{
			var tw = newOb.AddComponent<UnitsTower>();
			tw.initWithTemplate(it);
		}
		else if (at != null)
		{
			var tw = newOb.AddComponent<ArtilleryTower>();
			tw.initWithTemplate(at);
		}
		else if (nt != null)
		{
			var tw = newOb.AddComponent<NapalmTower>();
			tw.initWithTemplate(nt);
		}
		else if (lt != null)
		{
			var tw = newOb.AddComponent<LightningTower>();
			tw.initWithTemplate(lt);
		}
		else if (mt != null)
		{
			var tw = newOb.AddComponent<MortarTower>();
			tw.initWithTemplate(mt);
		}
		else if (iceT != null) // has to be before damage tower
		{
			var tw = newOb.AddComponent<IceMageTower>();
			tw.initWithTemplate(iceT);
		}
		else if (poisonT != null)
		{
			var tw = newOb.AddComponent<PoisonMageTower>();
			tw.initWithTemplate(poisonT);
		}
		else if (dt != null)
		{
			var tw = newOb.AddComponent<DamageTower>();
			tw.initWithTemplate(dt);
		}
		else if (demT != null)
		{
			var tw = newOb.AddComponent<DemonessTower>();
			tw.initWithTemplate(demT);
		}
		else if (ct != null)
		{
			var tw = newOb.AddComponent<CastTower>();
			tw.initWithTemplate(ct);
		}
		else if (shpT != null)
		{
			var tw = newOb.AddComponent<ShapeshifterTower>();
			tw.initWithTemplate(shpT);
		}
		
		if (bo != null)
		{
			var bof = newOb.AddComponent<BuildOrder>();
			bof.initWithTemplate(bo);
		}

		// This must come after the tower component is added, because each CloneCurrentAnim looks
		// up TowerBase on the new object.
		foreach (var ds in drivenSprites)
		{
			var cloneCurrentAnim = ds.gameObject.AddComponent<CloneCurrentAnim>();
			cloneCurrentAnim.towerBase = newOb.GetComponent<TowerBase>();
		}

		if (alo != null)
		{
			var alof = newOb.AddComponent<AsyncLoadableObject> () ;
			alof.preload();
		}

		// vis anims are vizible from start to not confuze async loader
		foreach (var sprite in newSprites)
		{
			// Rotatable sprites are left to the SuperSprite; every other copied sprite has its
			// renderer switched on 0.1 s later.
			if (animatableSprites.Contains(sprite))
			{
				continue;
			}
			
			StartCoroutine(enableRenderer(sprite.gameObject, 0.1f));
		}

		// Template children named in shouldInstantinate are cloned under the new object's "extra"
		// child, 100 units higher on local y. Without an "extra" child nothing is cloned.
		if (templateMeta.shouldInstantinate.Length > 0)
		{
			var extra = newOb.transform.FindChild("extra");;
			if (extra != null)
			{
				for (int i = 0; i < template.transform.childCount; ++i)
				{
					var childTemplate = template.transform.GetChild(i).gameObject;
					if (templateMeta.shouldInstantinate.Contains(childTemplate.name))
					{
						GameObject child = Instantiate(childTemplate) as GameObject;
						child.transform.parent = extra;
						child.transform.localPosition = new Vector3(childTemplate.transform.localPosition.x, childTemplate.transform.localPosition.y + 100, childTemplate.transform.localPosition.z);
						child.transform.localRotation = childTemplate.transform.localRotation;
						child.transform.localScale = childTemplate.transform.localScale;
					}
				}
			}
		}

        // Registered for depth correction; destroyTower unregisters the object.
        DepthCorrectionFast.instance.add(newOb.transform);

		return newOb;
	}
	
	private IEnumerator enableRenderer(GameObject gameObject, float s)
	{
		yield return new WaitForSeconds(s);
		gameObject.renderer.enabled = true;
	}
	
	/// <summary>
	/// Objects carrying TowerBase go back to the pool through ObjectFromPool.recycle, which later
	/// runs resetTower. Any other object is destroyed.
	/// </summary>
	public void destroyTower(GameObject tower, bool quick = false)
	{
        Debug.Log("Placeholders::destroyTower (" + tower.name + ")");
        DepthCorrectionFast.instance.remove(tower.transform);

		var t = tower.GetComponent<TowerBase>();
		if (t != null)
		{
			var o = tower.GetComponent<ObjectFromPool>();
			o.recycle();
		}
		else
		{
			GameObject.Destroy(tower) ;
		}

	}
	
	public void destroyAllTowers(bool quick = false)
	{
		// Copied to an array first, because towers is evaluated lazily over the hierarchy that
		// destroyTower changes.
		var daiesTowers = towers.ToArray() ;
		foreach (var tower in daiesTowers)
		{
			destroyTower(tower, quick);
		}
	}
	
	/// <summary>
	/// Returns the first available tower whose name matches, or null when none does.
	/// </summary>
	public GameObject towerByName(string towerName)
	{
		var go = GameSettings.instance.availableTowers.FirstOrDefault(x=>x.name == towerName);
		return go == null ? null : go.gameObject;
	}
	
	/// <summary>
	/// Only a placeholder's first child is examined, so a tower at any later child index is not
	/// listed.
	/// </summary>
	public IEnumerable<GameObject> towers
	{
		get
		{
			foreach (var buildOrder in placeholders_)
			{
				if (buildOrder.transform.GetChildCount() > 0)
				{
					var go = buildOrder.transform.GetChild(0).gameObject;
					if (go.GetComponent<TowerBase>() != null)
					{
						yield return go;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Yields at most one object per placeholder: its first child that is neither a tower nor a
	/// ghost tower.
	/// </summary>
	public IEnumerable<GameObject> stuffOnPlaceholders
	{
		get
		{
			foreach (var buildOrder in placeholders_)
			{
				if (buildOrder.transform.GetChildCount() > 0)
				{
					for (int i = 0; i < buildOrder.transform.GetChildCount(); ++i)
					{
						var go = buildOrder.transform.GetChild(i).gameObject;
                        if (go.GetComponent<TowerBase>() == null && go.GetComponent<GhostTower>() == null)
                        {
                            yield return go;
                            break;
                        }
                    }
				}
			}
		}
	}
}
