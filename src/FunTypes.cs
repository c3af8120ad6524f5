/// <summary>
/// The "fun" option of the settings; enabled is the first value the menu wraps to.
/// </summary>
public enum FunTypes
{
    enabled,
    maximum,
    kawaii
}
