/*
 * Empty marker interface for application settings types.
 */
namespace GallaTor.Hosting;

public interface IApplicationSettings {
}
