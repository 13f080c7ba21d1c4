/*
 * Base tracker holding a name and a reference to the TimeTracking that adds it; Update, Attach and
 * Detach are empty virtuals that subclasses override to act.
 */
using System;

public class TimeTracker : ISubject<TimeEventArgs> 
{

	protected TimeTracking _parent;
	protected string _name = "None";

	public TimeTracker(string name) 
	{
		_name = name;
	}

	public string Name
	{
		get
		{
			return _name;
		}
	}

	public virtual void SetParent(TimeTracking t) 
	{
		_parent = t;	
	}

	public virtual void Update (System.DateTime now) 
	{	
	}

	public virtual void Attach (IObserver<TimeEventArgs> observer)
	{
	}

	public virtual void Detach (IObserver<TimeEventArgs> observer)
	{
	}
}
