/*
 * Enum of JSON value kinds, with None first as the default.
 */
namespace LitJson
{
    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Float,
        Long,
        Double,
        Boolean
    }
}
