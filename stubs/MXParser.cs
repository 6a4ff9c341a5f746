// Stand-in for the mXparser formula library's Function: it reads "f(a,b)=expression" and evaluates the
// expression with CodingSeb.ExpressionEvaluator (with ^ as power); NaN for a formula it cannot read.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CodingSeb.ExpressionEvaluator;

namespace org.mariuszgromada.math.mxparser
{
    public class Function
    {
        private readonly string[] parameters;
        private readonly string expression;

        public Function(string definition)
        {
            var parts = Regex.Match(definition ?? "", @"^\s*\w+\s*\(([\w\s,]*)\)\s*=(.+)$");
            if (!parts.Success) return;
            parameters = parts.Groups[1].Value.Split(',').Select(p => p.Trim()).ToArray();
            expression = parts.Groups[2].Value;
        }

        public double calculate(params double[] values)
        {
            if (expression == null || values.Length != parameters.Length) return double.NaN;
            var evaluator = new Evaluator();
            for (int i = 0; i < values.Length; i++) evaluator.Variables[parameters[i]] = values[i];
            try
            {
                return Convert.ToDouble(evaluator.Evaluate(expression));
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        private sealed class Power : ExpressionOperator
        {
            public static readonly ExpressionOperator Operator = new Power();
        }

        private sealed class Evaluator : ExpressionEvaluator
        {
            public Evaluator() => OptionForceIntegerNumbersEvaluationsAsDoubleByDefault = true;

            protected override void Init()
            {
                operatorsDictionary["^"] = Power.Operator;
                // The table of evaluations is shared by all evaluators: power joins it once.
                if (!OperatorsEvaluations.Any(level => level.ContainsKey(Power.Operator)))
                    OperatorsEvaluations.AddOperatorEvaluationAtNewLevelBefore(Power.Operator,
                    (left, right) => Math.Pow(Convert.ToDouble(left), Convert.ToDouble(right)), ExpressionOperator.Multiply);
            }
        }
    }
}
