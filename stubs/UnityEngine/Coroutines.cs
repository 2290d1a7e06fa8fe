// Stand-in for Unity's coroutine yield types (Unity engine): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int steppedFrame = -1;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		volatile bool m_Done;
		public bool isDone { get { return m_Done; } }
		internal void Complete()
		{
			m_Done = true;
		}
	}
}
