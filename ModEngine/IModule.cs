/*
 * Contract each loaded module meets: name, description, version and disposal.
 */
namespace ModEngine
{
    public interface IModule
    {
        string getDescriptionModule();
        string getNameModule();
        string getVersion();
        void Dispose();
    }
}
