/*
 * Evaluates NCalc expressions to a float, binding named parameters and routing custom function
 * calls to delegates registered by name.
 */
using System;
using System.Collections.Generic;
using NCalc;

internal class Evaluator : IEvaluator
{
	private Dictionary<string, Func<List<object>, float>> methods_ = new Dictionary<string, Func<List<object>, float>>();

	public Evaluator ()
	{
	}

	private float castToFloat(object result)
	{
		if (result is int)
			return (int)result;
		if (result is double)
			return (float)(double)result;
		if (result is float)
			return (float)result;

		// Results of any other type, such as bool or decimal, become 0.
		return 0;
	}

	private List<object> argumentsToList(FunctionArgs arguments)
	{
		List<object> argsList = new List<object>();
		object[] args = (object[])arguments.EvaluateParameters();

		foreach (var arg in args)
			argsList.Add(arg);

		return argsList;
	}

	public float evaluate(string expressionString, Dictionary<string, object> parameters)
	{
		var expression = new Expression(expressionString);
		foreach (var pair in parameters)
			expression.Parameters[pair.Key] = pair.Value;

		// A handler is attached for each registered function on a fresh Expression, so functions
		// added later still apply to later evaluate calls.
		foreach (var method in methods_)
			expression.EvaluateFunction += (name, arguments) => 
		{
			if (name == method.Key)
				arguments.Result = method.Value(argumentsToList(arguments));
		};

		var result = expression.Evaluate();
		return castToFloat(result);
	}
	
	public void addFunction(string name, Func<List<object>, float> method)
	{
		// Duplicate names are ignored, so the first delegate registered for a name is kept.
		if (!methods_.ContainsKey(name))
			methods_.Add(name, method);
	}
}
