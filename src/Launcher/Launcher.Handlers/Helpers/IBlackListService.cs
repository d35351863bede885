/*
 * A collection of marked values, where Remove reports whether the value was present.
 */
namespace Launcher.Handlers.Helpers 
{
    public interface IBlackListService<in T>
    {
        void Add(T value);
        bool Remove(T value);
    }
}
