/*
 * Names the kinds of token a JSON reader tells apart, from literals such as NaN and the infinities
 * to strings, numbers, brackets and delimiters.
 */
namespace JsonFx.Json
{
    internal enum JsonToken
    {
        End,
        Undefined,
        Null,
        False,
        True,
        NaN,
        PositiveInfinity,
        NegativeInfinity,
        Number,
        String,
        ArrayStart,
        ArrayEnd,
        ObjectStart,
        ObjectEnd,
        NameDelim,
        ValueDelim,
        UnquotedName
    }
}
