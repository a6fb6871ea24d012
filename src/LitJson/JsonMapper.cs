using System;
using System.Reflection;


namespace LitJson
{
    /// <summary>
    /// IsField tells whether Info is read as a field or a property.
    /// </summary>
    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool       IsField;
        public Type       Type;
    }

    /// <summary>
    /// The untyped forms work on object; the public generic versions type the input and value.
    /// </summary>
    internal delegate object ImporterFunc (object input);

    /// <summary>
    /// A generic version of ImporterFunc.
    /// </summary>
    public delegate TValue ImporterFunc<TJson, TValue> (TJson input);

    internal delegate void ExporterFunc (object obj, JsonWriter writer);

    /// <summary>
    /// A generic version of ExporterFunc.
    /// </summary>
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);

    public delegate IJsonWrapper WrapperFactory ();
}
