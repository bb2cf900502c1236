// Stands in for the obfuscator's runtime that was woven into the shipped serializer assembly
// (its module initializers). The serializer's static constructors call these before they build
// their type tables; the shipped runtime's own work (unpacking its hidden data) is not part of the
// program and is not reproduced, so the calls have nothing to prepare here.

/// <summary>
/// Runtime part of the obfuscator, run first by the serializer's static constructors.
/// </summary>
public static class RuntimeInitializer
{
    public static void Initialize()
    {
    }
}

/// <summary>
/// Schema part of the obfuscator, run second by the serializer's static constructors.
/// </summary>
public static class ProtobufSchemaSetup
{
    public static void Initialize()
    {
    }
}
