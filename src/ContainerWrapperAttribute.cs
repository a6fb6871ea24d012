/*
 * Marker attribute for serialized fields; it carries no data.
 */
using UnityEngine;

public class ContainerWrapperAttribute : PropertyAttribute
{
    public ContainerWrapperAttribute()
    {
    }
}
