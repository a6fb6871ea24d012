/*
 * Internal enum of five conditions: array, object, property or value.
 */
using LitJson;


namespace LitJson {
    internal enum Condition {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
