/*
 * Generic contract that yields a random value of type T per call.
 */
namespace Dralavia.Utils
{
    public interface IRandomProvider<T>
    {
        T GetRandomValue();
    }
}
