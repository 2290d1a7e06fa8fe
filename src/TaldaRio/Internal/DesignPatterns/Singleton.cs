/*
 * Provides lazily created singletons whose second type argument, a marker flag class, decides
 * whether the instance registers for per-frame update callbacks, late-update callbacks, both or
 * neither. The flag classes only implement empty marker interfaces, and Initialize checks T2
 * against those interfaces through reflection before registering with GameController. Instance
 * creates T with Activator on first access and then runs Initialize. InitializeStatic forces
 * creation and runs Initialize again only when an instance already existed.
 */
using TaldaRio.Helpers.CrossPlatform;
using TaldaRio.UI.UITypes;
using UnityEngine;

namespace TaldaRio
{
    public abstract class SingletonFlag
    {
        protected SingletonFlag()
        {

        }

        public interface IFeatureUpdate { }
        public interface IFeatureLateUpdate { }
    }

    public class SingletonNoFeatures : SingletonFlag
    {
        public SingletonNoFeatures()
        {

        }
    }

    public class SingletonFeaturesUpdate : SingletonFlag, SingletonFlag.IFeatureUpdate
    {
        public SingletonFeaturesUpdate()
        {

        }
    }

    public class SingletonFeaturesLateUpdate : SingletonFlag, SingletonFlag.IFeatureLateUpdate
    {
        public SingletonFeaturesLateUpdate()
        {

        }
    }

    public class SingletonFeaturesAllUpdates : SingletonFlag, SingletonFlag.IFeatureUpdate, SingletonFlag.IFeatureLateUpdate
    {
        public SingletonFeaturesAllUpdates()
        {

        }
    }

    public class SingletonDefault<T> : Singleton<T, SingletonNoFeatures> where T : Singleton<T, SingletonNoFeatures>
    {
        public SingletonDefault()
        {

        }
    }

    public abstract partial class Singleton<T, T2> : IUpdateHandler where T : Singleton<T, T2> where T2 : SingletonFlag
    {
        public static bool NeedsInit;

        private static T instance;

        protected Singleton()
        {
        }

        /// <summary>
        /// Returns the instance of this singleton.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    // Activator.CreateInstance<T> needs a public parameterless constructor on T,
                    // which is why each subclass declares one.
                    instance = System.Activator.CreateInstance<T>();
                    instance.Initialize();
                }
                return instance;
            }
        }

        public static T GetInstance()
        {
            return Instance;
        }

        public static void InitializeStatic()
        {
            bool existed = instance != null;
            var _inst = Instance;
            // The re-run happens only for an instance that already existed, because the Instance
            // getter has just run Initialize on a freshly created one.
            if (existed)
                _inst.Initialize();
        }

        /// <summary>
        /// An override should call base, or the update registration below is skipped.
        /// </summary>
        protected virtual void Initialize()
        {
            // The second argument of RegisterUpdateCallback picks the callback kind: false for
            // update, true for late update. For example, SingletonFeaturesAllUpdates implements
            // both interfaces and so gets both registrations, while SingletonNoFeatures implements
            // neither and gets none.
            if (NeedsUpdate())
                GameController.RegisterUpdateCallback(this, false);
            if (NeedsLateUpdate())
                GameController.RegisterUpdateCallback(this, true);
        }

        private static bool NeedsUpdate()
        {
            return typeof(SingletonFlag.IFeatureUpdate).IsAssignableFromX(typeof(T2));
        }

        private static bool NeedsLateUpdate()
        {
            return typeof(SingletonFlag.IFeatureLateUpdate).IsAssignableFromX(typeof(T2));
        }
    }
}
