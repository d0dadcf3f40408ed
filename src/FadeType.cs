/// <summary>
/// Enumerates fade kinds; its only member, Normal, has the explicit value zero.
/// </summary>
public enum FadeType
{
    Normal = 0
}
