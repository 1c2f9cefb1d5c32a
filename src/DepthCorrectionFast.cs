/*
 * Each frame sets the height of every registered transform from its depth, using the base height
 * and step read from GameSettings in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class DepthCorrectionFast : MonoBehaviour
{
    const string ObjectName = "DepthCorrectionFast";
    static DepthCorrectionFast instance_;

    float step;
    float baseHeight;

    private List<Transform> registeredObjects_ = new List<Transform>();

    public static DepthCorrectionFast instance
    {
        get
        {
            // Finds the object by name, or creates it with this component attached, so the getter
            // returns an instance when called after scene load.
            if (instance_ == null)
            {
                GameObject obj = GameObject.Find(ObjectName);
                if (obj == null)
                {
                    obj = new GameObject(ObjectName, typeof(DepthCorrectionFast));
                }
                instance_ = obj.GetComponent<DepthCorrectionFast>();
            }
            return instance_;
        }
    }

    void Start()
    {
        baseHeight = GameSettings.instance.baseHeight;
        step = GameSettings.instance.depthCorrectionStep;
    }

    void Update()
    {
        correct();
    }

    public void add(Transform item)
    {
        registeredObjects_.Add(item);
    }

    public void remove(Transform item)
    {
        registeredObjects_.Remove(item);
    }

    public void add(GameObject item)
    {
        registeredObjects_.Add(item.transform);
    }

    public void remove(GameObject item)
    {
        registeredObjects_.Remove(item.transform);
    }

    protected void correct()
    {
        int count = registeredObjects_.Count;
        for (int i = 0; i < count; i++)
		{
            Transform t = registeredObjects_[i];
            Vector3 p = t.position;
            // Example: baseHeight 1, step 0.1 and z 5 give y = 1 − 0.5 = 0.5; larger z places the
            // object lower.
            p.y = baseHeight - p.z * step;
			t.position = p;
		}
    }
}
