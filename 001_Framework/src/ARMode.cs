/// <summary>
/// Three mutually exclusive AR modes; None is the default value of this enum.
/// </summary>
public enum ARMode
{
    None,
    Real,
    Virtual
}
