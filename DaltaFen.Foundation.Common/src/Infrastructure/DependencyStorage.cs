/*
 * Holds at most one object per type, keyed by the exact type argument used to store it, and raises
 * an event whenever an entry is set or removed. As a result, GetAll returns zero or one item, and
 * SetDependency with null acts as a removal.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class DependencyStorage : IDependencyStorage
	{
		private IDictionary<Type, object> storage = new Dictionary<Type, object>();

		/// <summary>
		/// Both events start with empty handlers, so they can be raised without a null check.
		/// </summary>
		public event Action<Type> DependencyChanged = type => { };
		public event Action<Type> DependencyRemoved = type => { };

		/// <summary>
		/// Lookup uses typeof(T) exactly, so an object stored through SetDependency&lt;IFoo&gt; is
		/// not found by GetDependency&lt;Foo&gt;.
		/// </summary>
		public T GetDependency<T>() where T : class
		{
			if (!storage.ContainsKey(typeof(T)))
				return null;

			return storage[typeof(T)] as T;
		}

		public List<T> GetAll<T>() where T : class
		{
			var dependency = GetDependency<T>();
			var list = new List<T>();
			if (dependency != null)
			{
				list.Add(dependency);
			}
			return list;
		}

		public void SetDependency<T>(T dependency) where T : class
		{
			if (dependency == null)
			{
				RemoveDependency<T>();
				return;
			}
			storage[typeof(T)] = dependency;
			DependencyChanged(typeof(T));
		}

		public void RemoveDependency<T>() where T : class
		{
			var type = typeof(T);
			if (!storage.ContainsKey(type))
				return;

			storage.Remove(type);
			// This event is raised only when an entry actually existed.
			DependencyRemoved(type);
		}
	}
}
