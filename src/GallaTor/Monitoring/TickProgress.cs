/*
 * Callback that receives a progress percentage, as passed to the compaction methods.
 */
namespace GallaTor.Monitoring;

public delegate void TickProgress(int percent);
