using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instances of one prefab for reuse. getGameObject hands out a parked object, making
/// increaseStep more when none is left (none with a step of 0, then it gives null);
/// recycleGameObject runs onRecycle on it and parks it again, inactive, at the pool position.
/// </summary>
public class ObjectsPool
{
	private int increaseStep_;
	private string prefabPath_;
	private Vector3 position_;
	private Action<GameObject> onRecycle_;
	private Action<GameObject> onCreate_;
	private List<GameObject> free_ = new List<GameObject>();
	private List<GameObject> used_ = new List<GameObject>();

	/// <summary>
	/// A recycled object is not handed out again in the frame it came back, so what onRecycle
	/// Destroy()ed on it is gone before it is reused.
	/// </summary>
	public bool cooldown { get; set; }

	public ObjectsPool(int size, int increaseStep, string prefabPath, Vector3 position, Action<GameObject> onRecycle, Action<GameObject> onCreate = null)
	{
		increaseStep_ = increaseStep;
		prefabPath_ = prefabPath;
		position_ = position;
		onRecycle_ = onRecycle;
		onCreate_ = onCreate;
		increase(size);
	}

	private void increase(int count)
	{
		var prefab = Resources.Load(prefabPath_);
		for (int i = 0; i < count; i++)
		{
			var go = UnityEngine.Object.Instantiate(prefab, position_, Quaternion.identity) as GameObject;
			var pooled = go.AddComponent<ObjectFromPool>();
			pooled.pool = this;
			pooled.recycledFrame = -1;
			if (onCreate_ != null)
				onCreate_(go);
			go.SetActive(false);
			free_.Add(go);
		}
	}

	private GameObject takeFree()
	{
		// Objects destroyed with a parent they were lent to are dropped.
		free_.RemoveAll(x => x == null);
		for (int i = 0; i < free_.Count; i++)
		{
			var go = free_[i];
			if (cooldown && go.GetComponent<ObjectFromPool>().recycledFrame == Time.frameCount)
				continue;
			free_.RemoveAt(i);
			return go;
		}
		return null;
	}

	public GameObject getGameObject()
	{
		var go = takeFree();
		if (go == null && increaseStep_ > 0)
		{
			increase(increaseStep_);
			go = takeFree();
		}
		if (go == null)
			return null;
		used_.Add(go);
		go.SetActive(true);
		return go;
	}

	public void recycleGameObject(GameObject go)
	{
		// Only objects lent out by this pool come back; a second recycle is ignored.
		if (!used_.Remove(go))
			return;
		if (onRecycle_ != null)
			onRecycle_(go);
		go.GetComponent<ObjectFromPool>().recycledFrame = Time.frameCount;
		go.transform.position = position_;
		go.SetActive(false);
		free_.Add(go);
	}

	public void recycleAllGameObject()
	{
		used_.RemoveAll(x => x == null);
		foreach (var go in used_.ToArray())
			recycleGameObject(go);
	}

	public void applyToAll(Action<GameObject> action, bool includeActive)
	{
		free_.RemoveAll(x => x == null);
		foreach (var go in free_)
			action(go);
		if (!includeActive)
			return;
		used_.RemoveAll(x => x == null);
		foreach (var go in used_)
			action(go);
	}
}
