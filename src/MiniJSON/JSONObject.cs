/*
 * Marks a type that can supply its own serialized JSON string.
 */
namespace MiniJSON
{
    public interface JSONObject {
        string serialized { get; }
    }
}
