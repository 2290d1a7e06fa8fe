/*
 * Static helpers that read and write the user's preference config through RESTClient. Both target
 * /user/config/{game id}/{game name} with property=prefs. The write sends the current UserConfig
 * hashtable, serialized to JSON, as the body with a JSON Content-Type.
 */
using System.Collections.Generic;
using TaldaRio.Extensions;

namespace TaldaRio
{
    public class UserConfigApiRequests
    {
        private static RESTClient client
        {
            get
            {
                return RESTClient.Instance;
            }
        }

        public static void GetUserPrefs(
            System.Action<string> onSuccess,
            System.Action<string> onError)
        {
            var parameters = new Dictionary<string, string>{ { "property", "prefs" }};
         
            client.Get($"/user/config/{GameClient.Instance.IdVideoGame}/{BaseSettings<ProjectSettings>.GetInstance().GameSettings.GameName}", parameters, onSuccess, onError);
        }
        
        public static void PostUserPrefs(
            System.Action<string> onSuccess,
            System.Action<string> onError)
        {
            var parameters = new Dictionary<string, string>{ { "property", "prefs" }};
            // UserConfigManager.Instance.UserConfig must already be assigned, or this dereference
            // fails. UserConfigManager assigns it before it posts.
            var json = UserConfigManager.Instance.UserConfig.GetRawHash().ToJSONString();
            Dictionary<string,string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
            
            client.Post($"/user/config/{GameClient.Instance.IdVideoGame}/{BaseSettings<ProjectSettings>.GetInstance().GameSettings.GameName}", headers, parameters, onSuccess, onError, json);
        }
    }
}
