using System;

/// <summary>
/// Marker attribute with no data; it only tags a manager class.
/// </summary>
public class ManagerAttribute : Attribute { }
