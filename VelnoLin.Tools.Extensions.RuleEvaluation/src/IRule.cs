namespace VelnoLin.Tools.Extensions.RuleEvaluation
{
    /// <summary>
    /// A rule that decides whether it applies to an input.
    /// </summary>
    public interface IRule<in TInput>
    {
        bool IsMatching(TInput inputToMatch);
    }
}
