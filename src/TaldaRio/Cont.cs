using System;

namespace TaldaRio
{
	/// <summary>
	/// A step that ends by calling its continuation; Run starts it. ContT is one that hands a value on.
	/// </summary>
	public class Cont
	{
		private readonly Action<Action> body;

		public Cont(Action<Action> body)
		{
			this.body = body;
		}

		public void Run()
		{
			body(() => { });
		}

		public class ContT<T>
		{
			private readonly Action<Action<T>> body;

			public ContT(Action<Action<T>> body)
			{
				this.body = body;
			}

			// The step whose value is f of this one's
			public ContT<R> MapCont<R>(Func<T, R> f)
			{
				return new ContT<R>(k => body(value => k(f(value))));
			}

			// The step that ends with f on this one's value
			public Cont MapCont(Action<T> f)
			{
				return new Cont(done => body(value =>
				{
					f(value);
					done();
				}));
			}
		}
	}
}
