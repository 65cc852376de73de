/*
 * Contract for objects that carry a readable and writable integer uid.
 */
namespace Dralavia
{
    public interface IUIDObject
    {
        int uid { get; set; }
    }
}
