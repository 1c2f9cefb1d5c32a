using System;
using System.Collections.Generic;

/// <summary>
/// Evaluates the generator's formulas.
/// </summary>
public interface IEvaluator
{
	float evaluate(string expressionString, Dictionary<string, object> parameters);
	void addFunction(string name, Func<List<object>, float> method);
}
