/*
 * Declares a public class in this namespace with no members, fields or methods.
 */
namespace Bratevik.WebApi.CreativeMetadata
{
    public class TaskQueue
    {
    }
}
