/*
 * Subject contract for adding and removing observers of EventArgs-derived event type T.
 */
using System;

public interface ISubject<out T> where T : EventArgs
{
    void Attach(IObserver<T> observer);
    void Detach(IObserver<T> observer);
}
