/*
 * Runs assertion components and reports failures. Every CheckAssertions overload gathers
 * components (all found in the scene, a single one, or those on a GameObject) into an array for
 * the array version. In debug builds that version calls each Action's Compare and counts the
 * check. On false it flags the component and logs an AssertionException carrying the action's
 * failure message.
 */
using System;
using UnityEngine;

namespace UnityTest
{
	public static class AssertionComponentExt
	{
		public static Type GetFirstArgumentType(this AssertionComponent assertion)
		{
			return assertion.Action.GetParameterType();
		}

		public static Type GetSecondArgumentType(this AssertionComponent assertion)
		{
			// Stays null unless the action is a ComparerBase.
			Type result = null;
			if (assertion.Action is ComparerBase)
			{
				result = (assertion.Action as ComparerBase).GetSecondParameterType();
			}
			return result;
		}
	}

	public class AssertionException : Exception
	{
		public AssertionException(AssertionComponent assertion) : base(assertion.Action.GetFailureMessage())
		{
		}
	}

	public static class Assertions
	{
		public static void CheckAssertions()
		{
			var assertions = UnityEngine.Object.FindObjectsOfType(typeof(AssertionComponent)) as AssertionComponent[];
			CheckAssertions(assertions);
		}

		public static void CheckAssertions(AssertionComponent assertion)
		{
			CheckAssertions(new[] { assertion });
		}

		public static void CheckAssertions(GameObject gameObject)
		{
			CheckAssertions(gameObject.GetComponents<AssertionComponent>());
		}

		public static void CheckAssertions(AssertionComponent[] assertions)
		{
			if (!Debug.isDebugBuild) return;
			foreach (var assertionComponent in assertions)
			{
				assertionComponent.checksPerformed++;
				var result = assertionComponent.Action.Compare();
				if (!result)
				{
					assertionComponent.hasFailed = true;
					// The failure is logged, not thrown, so the rest of the array is still
					// checked.
					Debug.LogException(new AssertionException(assertionComponent), assertionComponent);
				}
			}
		}
	}
}
