/*
 * Compaction modes passed through CompactDatabase to a subclass, which gives them their meaning.
 */
namespace GallaTor.Data.Common;

public enum DatabaseShrinkMode {
    Default,
    NoTruncate,
    TruncateOnly
}
