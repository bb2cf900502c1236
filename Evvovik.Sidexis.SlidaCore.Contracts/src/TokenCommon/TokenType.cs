using System;

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon
{
    /// <summary>
    /// The type of a SLIDA token, named by its code ("A", "I", "N", ...). Two instances with the
    /// same code are equal, so instances may be created freely.
    /// </summary>
    public sealed class TokenType : IEquatable<TokenType>
    {
        public TokenType(string code)
        {
            Code = code ?? throw new ArgumentNullException(nameof(code));
        }

        public string Code { get; }

        public bool Equals(TokenType other) => other != null && string.Equals(Code, other.Code, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as TokenType);

        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(Code);

        public override string ToString() => Code;
    }
}
