using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Tools.Query.Contracts
{
    /// <summary>
    /// One criterion of a query: the property named by Key compared with Value through Operator.
    /// </summary>
    public class QueryElement
    {
        public QueryElement()
        {
        }

        public QueryElement(string key, object value, QueryOperator queryOperator)
        {
            Key = key;
            Value = value;
            Operator = queryOperator;
        }

        public string Key { get; set; }

        public object Value { get; set; }

        public QueryOperator Operator { get; set; }

        public override string ToString() => $"{Key} {Operator} {Value}";
    }
}
