/*
 * Base state whose enter, execute, fixed-execute, exit, click and message hooks do nothing, so
 * subclasses override only what they need.
 */
using UnityEngine;

namespace BranoRix.FSM {
    public class BasicState<T> : State<T> {
        public BasicState() {
        }

        public virtual string Name {
            get {
                // GetType gives the runtime type, so each subclass reports its own class name.
                return GetType().Name;
            }
        }

        public virtual void Enter( T self ) { }
        public virtual void Execute( T self ) { }
        public virtual void FixedExecute( T self ) { }
        public virtual void Exit( T self ) { }
        public virtual void OnClicked( T self ) { }
        public virtual void Message( T self, string message ) { }
    }
}
