using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

// What a new start of the game gives the tests: an empty scene at time 0, a data folder of its own,
// and, for the game's classes a test names, their statics as a new process would have them.
static class GameTest
{
	public static string Restart(params Type[] freshStatics)
	{
		Frames.Reset();
		var path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
		ResetStatics(freshStatics);
		return path;
	}

	// Clears the statics of those classes and runs their static constructors again, as a new process would
	// on first use.
	public static void ResetStatics(params Type[] types)
	{
		foreach (var type in types)
		{
			foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			// Reflection's Invoke no longer runs a type initializer that has run (.NET 9+); a direct call does.
			if (type.TypeInitializer != null)
			{
				var cctor = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
				cctor.GetILGenerator().Emit(OpCodes.Call, type.TypeInitializer);
				cctor.GetILGenerator().Emit(OpCodes.Ret);
				cctor.Invoke(null, null);
			}
		}
	}

	public static GameObject Make(string name, params Type[] components)
	{
		var go = new GameObject(name);
		foreach (var c in components)
			go.AddComponent(c);
		return go;
	}

	// A child object under its parent before its components wake.
	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (var c in components)
			go.AddComponent(c);
		return go;
	}

	// A tap on a nine-patch button: its onClick, as the kit raises it for a tap on the button's collider, unless
	// the button is disabled.
	public static void Click(Component button)
	{
		var nine = button.GetComponent<GUI_NinePath_Button>();
		var onClick = (Delegate)typeof(GUI_NinePath_Button).GetField("onClick", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(nine);
		if (nine.buttonEnable && onClick != null)
			onClick.DynamicInvoke();
	}

	// The game server's stand-in on the port the shipped configuration names (another test run on this machine
	// may hold it for a while). The game's HTTP calls block pool threads while they wait for an answer: enough
	// threads that they do not queue.
	public static void StartServer()
	{
		System.Threading.ThreadPool.SetMinThreads(32, 32);
		Xunit.Assert.True(System.Threading.SpinWait.SpinUntil(() => { try { PandaServer.Start(47800); return true; } catch (System.Net.HttpListenerException) { return false; } }, 60000));
	}
}
