/*
 * Empty marker attribute for serialized fields, with no data of its own.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute { }
