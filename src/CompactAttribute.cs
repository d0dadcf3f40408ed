using UnityEngine;

/// <summary>
/// Marks a vector field that the inspector shows on one line.
/// </summary>
public class CompactAttribute : PropertyAttribute
{
}
