/*
 * Marker attribute allowed only on properties; it carries no data.
 */
namespace GallaTor.Logging;

[AttributeUsage(AttributeTargets.Property)]
public sealed class HideInLogAttribute: Attribute {
}
