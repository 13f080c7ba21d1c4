/*
 * Observer contract: HandleEvent takes a sender and EventArgs-derived data of type T.
 */
using System;

public interface IObserver<in T> where T : EventArgs
{
    void HandleEvent(object sender, T e);
}
