/*
 * Base for GUI components: finds a direct child by name, giving null when it is absent, and
 * destroys its own GameObject on close.
 */
using UnityEngine;

public class BaseGuiControl : MonoBehaviour {
    protected T bindControl<T>(string name) where T : Component {
		Transform res = transform.FindChild(name);
		if(res == null) return null;
		return res.GetComponent<T>();
	}
	
	protected GameObject bindGameObject(string name) {
		Transform res = transform.FindChild(name);
		if(res == null) return null;
		return res.gameObject;
	}
	
	public virtual void close() {
		Object.Destroy(gameObject);
	}

}
