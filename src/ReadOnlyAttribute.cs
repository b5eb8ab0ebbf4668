using UnityEngine;

/// <summary>
/// Marks a serialized field as shown but not editable in the inspector; it changes nothing at runtime.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
