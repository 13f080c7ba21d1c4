/*
 * Groups shared enums with an observer and subject contract pair. DataType lists storable value
 * kinds, from primitives and Unity vectors to long text. The other enums name energy states,
 * intensity levels and item categories.
 */
namespace RalraRix.Data
{
    public enum DataType
    {
        String, Integer, Float, Boolean, Vector2, Vector3, Quaternion, LongText
    }
    
    public enum EnergyState
    {
        Sleeping, Normal, Well_Rested, Tired, Very_tired
    }

    public interface IObserver<in T> where T : System.EventArgs
    {
        void HandleEvent(object sender, T e);
    }

    public interface ISubject<out T> where T : System.EventArgs
    {
        void Attach(IObserver<T> observer);
        void Detach(IObserver<T> observer);
    }
    public enum Intensity
    {
        Charging, Low, Moderate, High
    }

    public enum ItemType
    {
        Interactable, consumable, consumable3d, Furniture
    }
}
