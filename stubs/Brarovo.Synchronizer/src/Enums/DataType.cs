// Stand-in for the outside synchronizer library (Brarovo.Synchronizer): what a package's Data holds.
namespace Brarovo.Synchronizer.Enums;

public enum DataType
{
    Text,
    JsonObject
}
