using System;

/// <summary>
/// Marks a behaviour for which the editor tools create a wrapper; it carries no data.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class dralaviaCreateWrapper : Attribute
{
}
