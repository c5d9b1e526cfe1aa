/*
 * Observer pattern: ISubject keeps a list of IObserver objects and, when a subclass calls Notify,
 * passes itself to each one in attach order.
 */
using System;
using System.Collections.Generic;



namespace Library.DesignPattern
{
	public abstract class IObserver
	{
		public abstract void Notify(ISubject subject);
	}


	public class ISubject
	{
		List<IObserver>			m_pObserverList				= new List<IObserver>();


		public void Attach(IObserver obs)
		{ m_pObserverList.Add(obs); }

		public void Detach(IObserver obs)
		{ m_pObserverList.Remove(obs); }

		protected void Notify()
		{
			foreach (var data in m_pObserverList) {
				data.Notify(this);
			}
		}
	}
}
