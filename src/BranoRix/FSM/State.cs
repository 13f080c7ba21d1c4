/*
 * Defines a generic state whose every callback, including Message, receives the entity of type T.
 */
namespace BranoRix.FSM
{
    public interface State<T>
    {

        void Enter(T entity);

        void Execute(T entity);

        void Exit(T entity);

        void FixedExecute(T entity);

        void OnClicked(T entity);

        void Message(T entity, string message);
    }
}
