// Stand-in for the "Executors" thread-pool library for Unity: the manager component and the task types the scripts name.
using UnityEngine;

// The thread pool's component (scripts only fetch it with GetComponent). Global, as StatisticsController.cs names it
// without `using Executors;`.
public class ExecutionManager : MonoBehaviour
{
}

namespace Executors
{
	// A task handed to the thread pool: Call runs it and returns its result.
	public interface ICallable<T>
	{
		T Call();
	}

	// The pending result of an ICallable<T> (the scripts only name the type).
	public class Future<T>
	{
	}
}
