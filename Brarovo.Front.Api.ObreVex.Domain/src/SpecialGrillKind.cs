/// <summary>
/// Modifier kind; GetFullKindForModifiers merges onion and salt into WithoutOnionAndSalt.
/// </summary>
public enum SpecialGrillKind
{
    None = 0,
    WithoutOnion = 1,
    WithoutSalt = 2,
    WithoutOnionAndSalt = 3,
}
