// Stand-in for the EZ GUI sprite and GUI kit: controls (UIButton, UISlider, UIProgressBar), their pointer events and delegates.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, TAP, RELEASE, RELEASE_OFF, MOVE_OFF }

	public INPUT_EVENT evt;
	public Camera camera;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; set; }
	object Data { get; set; }
	void RemoveInputDelegate(EZInputDelegate del);
}

public interface IUIListObject : IUIObject
{
}

/// <summary>Calls a method by name on a script, passing the control when the method takes one argument.</summary>
static class EZMethodCall
{
	internal static void Invoke(MonoBehaviour script, string method, object control)
	{
		if (script == null || string.IsNullOrEmpty(method))
			return;
		for (Type t = script.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != method)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args;
				if (ps.Length == 0)
					args = null;
				else if (ps.Length == 1 && (control == null || ps[0].ParameterType.IsInstanceOfType(control)))
					args = new[] { control };
				else
					continue;
				try
				{
					m.Invoke(script, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return;
			}
		}
		Debug.LogError(string.Format("{0} has no method {1} to invoke", script.GetType().Name, method));
	}
}

public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	[SerializeField] bool m_controlIsEnabled = true;
	EZInputDelegate inputDelegates;
	EZValueChangedDelegate changeDelegates;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public object Data { get; set; }

	public void AddInputDelegate(EZInputDelegate del) { inputDelegates += del; }

	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegates -= del; }

	public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegates += del; }

	protected void valueChanged()
	{
		if (changeDelegates != null)
			changeDelegates(this);
	}

	/// <summary>
	/// Stand-in only: the pointer event evt on this control, if its object is active. UIManager's
	/// pointer listeners hear it first; an enabled control then passes it to its input delegates
	/// and handles it.
	/// </summary>
	public void SimulateInput(POINTER_INFO.INPUT_EVENT evt)
	{
		if (!gameObject.activeInHierarchy)
			return;
		POINTER_INFO ptr = UIManager.instance.SimulatePointer(evt, this);
		if (!controlIsEnabled)
			return;
		if (inputDelegates != null)
			inputDelegates(ref ptr);
		OnInput(ptr);
	}

	protected virtual void OnInput(POINTER_INFO ptr) { }
}

public class UIButton : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;

	/// <summary>Stand-in only: a press and a tap on the button.</summary>
	public void SimulateClick()
	{
		SimulateInput(POINTER_INFO.INPUT_EVENT.PRESS);
		SimulateInput(POINTER_INFO.INPUT_EVENT.TAP);
	}

	/// <summary>At whenToInvoke the button tells its change delegates and calls methodToInvoke.</summary>
	protected override void OnInput(POINTER_INFO ptr)
	{
		if (ptr.evt != whenToInvoke)
			return;
		valueChanged();
		EZMethodCall.Invoke(scriptWithMethodToInvoke, methodToInvoke, this);
	}
}

public class UISlider : AutoSpriteControlBase
{
	public float defaultValue;
	float value;
	bool valueSet;

	/// <summary>Between 0 and 1; a change is told to the change delegates.</summary>
	public float Value
	{
		get { return value; }
		set
		{
			valueSet = true;
			float v = Mathf.Clamp01(value);
			if (v == this.value)
				return;
			this.value = v;
			valueChanged();
		}
	}

	/// <summary>A slider whose value nobody has set starts at defaultValue.</summary>
	protected override void Start()
	{
		base.Start();
		if (!valueSet)
			value = Mathf.Clamp01(defaultValue);
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	float value;

	/// <summary>Between 0 and 1; a change is told to the change delegates.</summary>
	public float Value
	{
		get { return value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == this.value)
				return;
			this.value = v;
			valueChanged();
		}
	}
}
