using Newtonsoft.Json;
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// Settings asset of type T, read once from the JSON resource named after the type (Resources/T.json).
    /// A missing resource leaves the defaults of the fields.
    /// </summary>
    public abstract class BaseSettings<T> : ScriptableObject where T : BaseSettings<T>
    {
        private static T instance;

        public static T GetInstance()
        {
            if (instance == null)
            {
                instance = CreateInstance<T>();

                TextAsset asset = Resources.Load<TextAsset>(typeof(T).Name);
                if (asset != null)
                {
                    JsonConvert.PopulateObject(asset.text, instance);
                }

                instance.OnLoad();
            }
            return instance;
        }

        protected virtual void OnLoad()
        {
        }
    }
}
