/*
 * Immutable value holding a short text, a long text and an integer index, which ToString renders
 * as "[Index] ShortText: LongText".
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Indication
{
    public struct IndicationText
    {
        public IndicationText(string shortText, string longText)
            : this()
        {
            ShortText = shortText;
            LongText = longText;
        }

        /// <summary>
        /// The two-text constructor leaves Index at its default 0, so an index of 0 cannot be told
        /// apart from one never given.
        /// </summary>
        public IndicationText(int index, string shortText, string longText)
            : this(shortText, longText)
        {
            Index = index;
        }

        public int Index { get; }

        public string ShortText { get; }

        public string LongText { get; }

        public override string ToString()
        {
            return $"[{Index}] {ShortText}: {LongText}";
        }
    }
}
