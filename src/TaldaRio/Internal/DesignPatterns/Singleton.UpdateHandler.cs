/*
 * Default update hooks a singleton can override: updating allowed, order 0, and empty update and
 * late-update handlers.
 */
namespace TaldaRio
{
    public abstract partial class Singleton<T, T2>
    {
        public virtual bool CanUpdate()
        {
            return true;
        }

        public virtual int GetUpdateOrder()
        {
            return 0;
        }

        public virtual void HandleUpdate()
        {
        }

        public virtual void HandleLateUpdate()
        {
        }
    }
}
