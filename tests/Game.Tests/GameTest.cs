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
			// TypeInitializer.Invoke returns without running it on .NET once the type is initialised: call it from IL.
			if (type.TypeInitializer != null)
			{
				var rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type, true);
				rerun.GetILGenerator().Emit(OpCodes.Call, type.TypeInitializer);
				rerun.GetILGenerator().Emit(OpCodes.Ret);
				rerun.Invoke(null, null);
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
}
