using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.RuleEvaluation
{
    /// <summary>
    /// Evaluates the rules in the order they were given and returns the first that matches.
    /// </summary>
    public class RuleEvaluator<TRule, TInput> : IRuleEvaluator<TRule, TInput> where TRule : IRule<TInput>
    {
        private readonly IReadOnlyList<TRule> _rules;

        public RuleEvaluator(IEnumerable<TRule> rules)
        {
            if (rules == null)
            {
                throw new ArgumentNullException(nameof(rules));
            }

            // Null rules are dropped and the sequence is copied once, so later changes to it do
            // not affect evaluation.
            _rules = rules.Where(rule => rule != null).ToList();
        }

        public TRule Validate(TInput input)
        {
            foreach (var rule in _rules)
            {
                if (rule.IsMatching(input))
                {
                    return rule;
                }
            }

            // When no rule matches, or there are no rules, this returns default(TRule), which is
            // null for reference types.
            return default(TRule);
        }
    }
}
