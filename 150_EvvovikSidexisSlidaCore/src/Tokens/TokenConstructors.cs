using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    // Constructors of the token types: each token gets its type and its field map, so the
    // protocol (un)wrapper can fill and read the fields by position. No token declares fields that
    // may be shortened when it is too long to send (LessImportantFieldIndexes stays empty).

    public partial class AToken
    {
        public AToken() : base(ATokenType)
        {
            tokenPropertyMap = _aTokenPropertyMap;
        }
    }

    public partial class IToken
    {
        public IToken() : base(ITokenType, new List<int>())
        {
            tokenPropertyMap = _iTokenPropertyMap;
        }
    }

    public partial class XrayBookIToken
    {
        public XrayBookIToken()
        {
            tokenPropertyMap = _iTokenPropertyMap;
        }
    }

    public partial class NToken
    {
        public NToken() : base(NTokenType, new List<int>())
        {
            tokenPropertyMap = _nTokenPropertyMap;
        }
    }

    public partial class SToken
    {
        public SToken() : base(STokenType)
        {
            tokenPropertyMap = _sTokenPropertyMap;
        }
    }

    public partial class TToken
    {
        public TToken() : base(TTokenType, new List<int>())
        {
            tokenPropertyMap = _tTokenPropertyMap;
        }
    }

    public partial class XrayBookTToken
    {
        public XrayBookTToken()
        {
            tokenPropertyMap = _tTokenPropertyMap;
        }
    }

    public partial class UToken
    {
        public UToken() : base(UTokenType, new List<int>())
        {
            tokenPropertyMap = _uTokenPropertyMap;
        }
    }

    public partial class UnknownToken
    {
        /// <summary>
        /// A token that could not be read: its raw content and why.
        /// </summary>
        public UnknownToken(byte[] content, string parsingError) : base(UnknownTokenType, new List<int>())
        {
            Content = content;
            ParsingError = parsingError;
        }
    }

    public partial class DefectToken
    {
        /// <summary>
        /// A token that could not be processed, and why.
        /// </summary>
        public DefectToken(ISlidaToken token, string errorMessage) : base(DefectTokenType, new List<int>())
        {
            Token = token;
            ErrorMessage = errorMessage;
        }
    }
}
