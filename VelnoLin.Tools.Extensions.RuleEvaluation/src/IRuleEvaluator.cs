namespace VelnoLin.Tools.Extensions.RuleEvaluation
{
    /// <summary>
    /// Picks the rule that applies to an input from a set of rules.
    /// </summary>
    public interface IRuleEvaluator<TRule, TInput> where TRule : IRule<TInput>
    {
        /// <summary>
        /// Returns the first rule matching <paramref name="input"/>, or <c>null</c> when none does.
        /// </summary>
        TRule Validate(TInput input);
    }
}
