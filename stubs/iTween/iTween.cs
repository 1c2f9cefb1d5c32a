// Stand-in for iTween: each tween is an iTween component on the target that runs frame by frame and calls back by method name.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutQuad, easeInOutQuad, easeOutCubic, easeOutQuart, easeOutExpo }
	public enum LoopType { pingPong }

	enum Kind { Value, MoveTo, MoveBy, Scale, Rotate, Fade, Audio, Punch, Shake }

	Kind kind;
	Hashtable args;
	float delay, time, elapsed, moved;
	bool started, paused, stopped, realTime, isFloat, pingPong;
	EaseType ease;
	Vector3 from, to;
	Vector3[] path;

	// ---- launchers -------------------------------------------------------

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		// An odd last item is dropped here, unlike iTween, which logs an error and returns null
		// when it is given an odd number of items.
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade); }
	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Audio); }
	public static void AudioTo(GameObject target, float volume, float pitch, float time) { AudioTo(target, Hash("volume", volume, "pitch", pitch, "time", time)); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), Kind.Punch); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }

	// Stops (and removes) every tween on the object, and on its children too when asked.
	public static void Stop(GameObject target) { Stop(target, false); }
	public static void Stop(GameObject target, bool includechildren)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Dispose();
		if (includechildren)
			foreach (Transform child in target.transform)
				Stop(child.gameObject, true);
	}

	// The number of tweens running or waiting on the object.
	public static int Count(GameObject target)
	{
		int count = 0;
		foreach (iTween tween in target.GetComponents<iTween>())
			if (!tween.stopped) count++;
		return count;
	}

	public static void Pause(GameObject target) { foreach (iTween tween in target.GetComponents<iTween>()) tween.paused = true; }
	public static void Resume(GameObject target) { foreach (iTween tween in target.GetComponents<iTween>()) tween.paused = false; }

	// A new move, scale, rotate, fade or audio tween replaces one of the same kind on the object;
	// value, punch and shake tweens run side by side.
	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (kind != Kind.Value && kind != Kind.Punch && kind != Kind.Shake)
			foreach (iTween running in target.GetComponents<iTween>())
				if (running.kind == kind) running.Dispose();
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		tween.delay = tween.Float("delay", 0f);
		tween.realTime = tween.args["ignoretimescale"] is bool && (bool)tween.args["ignoretimescale"];
		tween.pingPong = tween.args["looptype"] is LoopType;
		object easeArg = tween.args["easetype"];
		tween.ease = EaseType.easeOutExpo;
		if (easeArg is EaseType) tween.ease = (EaseType)easeArg;
		else if (easeArg is string) Enum.TryParse((string)easeArg, true, out tween.ease);
	}

	void Dispose()
	{
		stopped = true;
		Destroy(this);
	}

	float Float(string key, float otherwise)
	{
		return args[key] != null ? Convert.ToSingle(args[key]) : otherwise;
	}

	Vector3 Vector(string key, Vector3 start, bool add)
	{
		if (args[key] is Vector3) return add ? start + (Vector3)args[key] : (Vector3)args[key];
		Vector3 result = start;
		if (args["x"] != null) result.x = Float("x", 0f) + (add ? start.x : 0f);
		if (args["y"] != null) result.y = Float("y", 0f) + (add ? start.y : 0f);
		if (args["z"] != null) result.z = Float("z", 0f) + (add ? start.z : 0f);
		return result;
	}

	// ---- running ---------------------------------------------------------

	void Update()
	{
		if (stopped || paused) return;
		float delta = realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			delay -= delta;
			if (delay > 0f) return;
			started = true;
			Begin();
		}
		elapsed += delta;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(t >= 1f ? 1f : Ease(t), t);
		if (t < 1f) return;
		if (pingPong)
		{
			Vector3 swap = from; from = to; to = swap;
			if (path != null) Array.Reverse(path);
			elapsed = moved = 0f;
			return;
		}
		Dispose();
		if (args["oncomplete"] is string)
			Call(args["oncompletetarget"] as GameObject ?? gameObject, (string)args["oncomplete"], args["oncompleteparams"]);
	}

	void Begin()
	{
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Value:
				isFloat = !(args["from"] is Vector3);
				from = isFloat ? new Vector3(Float("from", 0f), 0f, 0f) : (Vector3)args["from"];
				to = isFloat ? new Vector3(Float("to", 0f), 0f, 0f) : (Vector3)args["to"];
				break;
			case Kind.MoveTo:
				from = tr.position;
				path = args["path"] as Vector3[];
				to = path != null ? path[path.Length - 1] : Vector("position", from, false);
				break;
			case Kind.MoveBy:
				from = tr.position;
				to = Vector("amount", from, true);
				break;
			case Kind.Scale:
				from = tr.localScale;
				to = Vector("scale", from, false);
				break;
			case Kind.Rotate:
				from = tr.eulerAngles;
				to = Vector("rotation", from, false);
				for (int i = 0; i < 3; i++)
					to[i] = from[i] + Mathf.DeltaAngle(from[i], to[i]);
				break;
			case Kind.Fade:
				from = new Vector3(Material != null ? Material.color.a : 0f, 0f, 0f);
				to = new Vector3(Float("alpha", 0f), 0f, 0f);
				break;
			case Kind.Audio:
				AudioSource source = GetComponent<AudioSource>();
				from = source != null ? new Vector3(source.volume, source.pitch, 0f) : Vector3.zero;
				to = new Vector3(Float("volume", from.x), Float("pitch", from.y), 0f);
				break;
			case Kind.Punch:
				from = tr.localScale;
				break;
			case Kind.Shake:
				from = tr.position;
				break;
		}
		time = Float("time", 1f);
		if (args["speed"] != null)
			time = Length() / Float("speed", 1f);
	}

	// The material FadeTo fades (the renderer's own copy).
	Material Material { get { return renderer != null ? renderer.material : null; } }

	float Length()
	{
		if (path == null) return Vector3.Distance(from, to);
		float length = 0f;
		for (int i = 1; i < path.Length; i++)
			length += Vector3.Distance(path[i - 1], path[i]);
		return length;
	}

	// e is the eased fraction, t the plain one (punch and shake die out over t).
	void Apply(float e, float t)
	{
		Transform tr = transform;
		Vector3 value = e >= 1f ? to : from + (to - from) * e;
		switch (kind)
		{
			case Kind.MoveTo:
				// A path is followed here as straight pieces between its points, unlike iTween,
				// which moves the object along a curve through them.
				tr.position = path != null ? PathPoint(e) : value;
				break;
			case Kind.MoveBy:   // by this frame's share of the amount, so a move of the parent meanwhile is kept
				tr.position += (to - from) * (e - moved);
				moved = e;
				break;
			case Kind.Scale:
				tr.localScale = value;
				break;
			case Kind.Rotate:
				tr.eulerAngles = value;
				break;
			case Kind.Fade:
				// Only the object's own renderer is faded in this stub, unlike iTween, whose
				// FadeTo by default fades the renderers of the object's children too.
				if (Material != null)
				{
					Color color = Material.color;
					color.a = value.x;
					Material.color = color;
				}
				break;
			case Kind.Audio:
				AudioSource source = GetComponent<AudioSource>();
				if (source != null) { source.volume = value.x; source.pitch = value.y; }
				break;
			case Kind.Punch:
				tr.localScale = from + (Vector3)args["amount"] * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
				break;
			case Kind.Shake:
				Vector3 amount = (Vector3)args["amount"] * (1f - t);
				tr.position = from + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x),
					UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
				break;
		}
		if (args["onupdate"] is string)
		{
			object argument = kind == Kind.Value ? (isFloat ? (object)value.x : value) : args["onupdateparams"];
			Call(args["onupdatetarget"] as GameObject ?? gameObject, (string)args["onupdate"], argument);
		}
	}

	// The point at fraction e of the polyline through the path's points, by length.
	Vector3 PathPoint(float e)
	{
		float left = Length() * e;
		for (int i = 1; i < path.Length; i++)
		{
			float piece = Vector3.Distance(path[i - 1], path[i]);
			if (left <= piece && piece > 0f)
				return path[i - 1] + (path[i] - path[i - 1]) * (left / piece);
			left -= piece;
		}
		return path[path.Length - 1];
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
			case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			default: return t;
		}
	}

	// Calls the method on every script of the object that has it (as SendMessage does): with the
	// argument converted to its one parameter, or with none; a missing method is no error.
	static void Call(GameObject target, string name, object argument)
	{
		if (target == null) return;
		foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
		{
			if (script is iTween) continue;
			for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo found = null;
				object[] parameters = null;
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name != name) continue;
					ParameterInfo[] infos = method.GetParameters();
					if (infos.Length == 1 && argument != null)
					{
						Type wanted = infos[0].ParameterType;
						if (wanted.IsInstanceOfType(argument)) { found = method; parameters = new object[] { argument }; break; }
						if (wanted.IsPrimitive && argument is IConvertible) { found = method; parameters = new object[] { Convert.ChangeType(argument, wanted) }; break; }
					}
					else if (infos.Length == 0 && found == null)
						found = method;
				}
				if (found == null) continue;
				try
				{
					found.Invoke(script, parameters);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
				break;
			}
		}
	}
}
