// Stand-in for the Unity engine: as in the player, an exception that escapes a thread the scripts started is logged and ends that thread; the game goes on.
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	static class ThreadExceptions
	{
		[ModuleInitializer]
		internal static void Install()
		{
			ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; });
		}
	}
}
