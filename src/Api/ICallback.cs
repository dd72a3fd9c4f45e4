/*
 * Declares an interface with no members, so any class can implement it without adding code.
 */
namespace ralrinia.Api
{
    public interface ICallback
    {
    }
}
