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
}
