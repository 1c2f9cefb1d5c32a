using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityEngine;

// What a new start of the game gives the tests: an empty scene at time 0, a data folder of its own,
// and, for the game's classes a test names, their statics as a new process would have them.
static class GameTest
{
	public static string Restart(params Type[] freshStatics)
	{
		Frames.Reset();
		EndLastGame();
		var path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
		ResetStatics(freshStatics);
		return path;
	}

	// The classes whose statics have been reset: their static constructors have run, so reading them runs none.
	static readonly HashSet<Type> started = new HashSet<Type>();

	// The last test's game ends with it, as with its process: the tasks left on its task queues (texture loads,
	// profile saves) run out on their worker threads, and what those hand to the main thread is dropped, so none of
	// it lands in the next test's frames or log.
	static void EndLastGame()
	{
		RunOutTaskQueues();
		ResetStatics(typeof(HomeThreadHelper));
	}

	// Lets the task queues of the classes reset so far run out their tasks (a profile save serializes the profile on
	// its worker thread), as the game's frames, milliseconds apart, give them time to before the next change.
	public static void RunOutTaskQueues()
	{
		foreach (var type in started)
			foreach (var queue in TaskQueues(type))
				RunOut(queue, false);
	}

	static IEnumerable<AsyncTaskQueue> TaskQueues(Type type)
	{
		return type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(AsyncTaskQueue))
			.Select(f => (AsyncTaskQueue)f.GetValue(null)).Where(q => q != null).ToList();
	}

	// Waits until the queue has run the tasks it holds; with stop, its worker thread then ends (nothing in the game
	// ends it, and a reset leaves it behind).
	static void RunOut(AsyncTaskQueue queue, bool stop)
	{
		var done = new ManualResetEventSlim();      // not disposed: the worker may still be inside Set
		queue.executeAsyncTask(o =>
		{
			if (stop)
				typeof(AsyncTaskQueue).GetField("itIsTimeToGo_", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(queue, true);
			done.Set();
		}, null);
		Xunit.Assert.True(done.Wait(60000));
	}

	// Clears the statics of those classes and runs their static constructors again, as a new process would
	// on first use; the task queues they held run out and stop, and the new ones run out what the constructors gave
	// them.
	public static void ResetStatics(params Type[] types)
	{
		foreach (var type in types)
		{
			foreach (var queue in TaskQueues(type))
				RunOut(queue, true);
			started.Add(type);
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
			foreach (var queue in TaskQueues(type))
				RunOut(queue, false);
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
