/*
 * Watches an AsyncStateMachine's OnStateChanged notifications and reports whether every expected
 * state name was entered within a timeout. SetExpectedStateList subscribes the handler and resets
 * progress. The handler records each distinct state name and raises a flag once all expected names
 * have been seen. CheckStatePassing polls that flag every 100 ms, then unsubscribes and clears the
 * expected list, so a new list can be set for the next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DaltaFen.Foundation.StateMachine
{
	public class StatePassingChecker
	{
		List<string> expectedStateList;
		List<string> passedStateList;
		AsyncStateMachine stateMachine;
		bool allStatePassed;
		object syncObject = new object();

		public StatePassingChecker(AsyncStateMachine stateMachine)
		{
			this.stateMachine = stateMachine;
			this.passedStateList = new List<string>();
		}

		void OnStateChangedHandler(IStateDescription stateDescription)
		{
			lock (syncObject)
			{
				if (!passedStateList.Contains(stateDescription.Name))
				{
					passedStateList.Add(stateDescription.Name);
				}

				// Passed names are kept unique, so with expected {A, B} and entered states A, A,
				// B, the flag is set when B arrives.
				if (passedStateList.Intersect(expectedStateList).Count() == expectedStateList.Count())
				{
					allStatePassed = true;
				}
			}
		}

		public void SetExpectedStateList(string[] expectedStateList)
		{
			lock (syncObject) 
			{
				if(this.expectedStateList != null)
				{
					throw new Exception("Нельзя устанавливать список ожидаемых состояний повторно.");
				}

				this.expectedStateList = new List<string>(expectedStateList);
				this.passedStateList.Clear();
				this.allStatePassed = false;
				stateMachine.OnStateChanged += OnStateChangedHandler;
			}
		}

		public void SetExpectedState(string expectedState)
		{
			SetExpectedStateList(new[] { expectedState });
		}

		public bool CheckStatePassing(int timeoutInMillisecond, out string notPassedStates)
		{
			if (expectedStateList == null)
			{
				throw new Exception("Не задан список состояний, прохождение которых мы проверяем.");
			}

			var startTime = DateTime.Now;
			while (DateTime.Now < startTime.AddMilliseconds(timeoutInMillisecond))
			{
				if (allStatePassed)
				{
					stateMachine.OnStateChanged -= OnStateChangedHandler;

					passedStateList.Clear();
					expectedStateList = null;
					notPassedStates = "";
					return true;
				}

				Thread.Sleep(100);
			}

			stateMachine.OnStateChanged -= OnStateChangedHandler;
			notPassedStates = String.Empty;
			// Builds a space-prefixed list of the expected names never entered; for example,
			// expected {A, B, C} with only B seen gives " A C".
			foreach (var state in expectedStateList.FindAll(item => !passedStateList.Contains(item)))
			{
				notPassedStates += " " + state;
			}
			expectedStateList = null;
			passedStateList.Clear();
			return false;
		}

		public void CheckStatePassingOrThrowException(int timeoutInMillisecond)
		{
			string notPassedStates = "";
			if (!CheckStatePassing(timeoutInMillisecond, out notPassedStates))
			{
				throw new Exception("Не пройденные состояния: " + notPassedStates);
			}
		}
	}
}
