// Stand-in for the "Executors" thread-pool library for Unity: the task interface and future type the scripts name.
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
