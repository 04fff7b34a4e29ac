using System.Collections.Generic;
using System.Threading;

namespace DaltaFen.Foundation.Common.Collections
{
	public class BlockingQueue<T>
	{
		private readonly Queue<T> queue = new Queue<T>();

		/// <summary>
		/// Добавить элемент в очередь
		/// </summary>
		/// <param name="item">Элемент</param>
		public void Enqueue(T item)
		{
			lock (queue)
			{
				queue.Enqueue(item);
				Monitor.PulseAll(queue);
			}
		}

		/// <summary>
		/// Удалить элемент из очереди
		/// Метод блокирует выполнение, пока очередь пуста
		/// </summary>
		public T Dequeue()
		{
			lock (queue)
			{
				while (queue.Count == 0)
				{
					Monitor.Wait(queue);
				}

				return queue.Dequeue();
			}
		}
	}
}
