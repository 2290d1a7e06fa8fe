/*
 * Static wrappers that forward calls from Unity C# to an Android Java ad library through
 * AndroidJavaClass and AndroidJavaObject JNI handles. Each method fetches the library's singleton
 * with the static getInstance call and invokes one Java method on it, passing the arguments
 * through unchanged. StartWithGameId initializes that singleton with the current Unity activity
 * and the game id, then registers a bridge object as its callback receiver.
 */
using UnityEngine;
using System.Collections.Generic;

public class VidCoinAndroid : MonoBehaviour {

  public static void StartWithGameId(string GameId) { 
  using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
    {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
        // A null activity is only logged here; execution continues and the null reference is still
        // passed to init below.
        if(jo == null){
          Debug.LogError("[VidCoin][ERROR] ACTIVITY INSTANCE IS NULL");
        }
        using (AndroidJavaClass cls_VidCoin = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin")) {
        AndroidJavaObject obj_VidCoin = cls_VidCoin.CallStatic<AndroidJavaObject>("getInstance");

            using (AndroidJavaClass cls_VCUnityBridge = new AndroidJavaClass ("com.vidcoin.unitybridge.VCUnityBridge")) {
                // InitializeInstance runs before the static INSTANCE field is read, and that
                // object is handed to setVidCoinCallBack only after init.
                cls_VCUnityBridge.CallStatic ("InitializeInstance");
                AndroidJavaObject obj_VCUnityBridge = cls_VCUnityBridge.GetStatic<AndroidJavaObject> ("INSTANCE");
                obj_VidCoin.Call ("init", jo, GameId);
                obj_VidCoin.Call("setVidCoinCallBack", obj_VCUnityBridge);
            }

        }
      }

    }

  public static bool VideoIsAvailableForPlacement(string placementCode)
  {
      using (AndroidJavaClass cls_VidCoin = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin")) {
        AndroidJavaObject obj_VidCoin = cls_VidCoin.CallStatic<AndroidJavaObject>("getInstance");
        // The Java boolean result is returned directly as the C# bool.
        return obj_VidCoin.Call<bool>("videoIsAvailableForPlacement", placementCode);
      }
  }

  public static void PlayAdForPlacementCode(string placementCode, int animation)
  {
    using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
    {
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
        using (AndroidJavaClass cls_VidCoin = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin")) {
        AndroidJavaObject obj_VidCoin = cls_VidCoin.CallStatic<AndroidJavaObject>("getInstance");

        // The current activity is passed along with the placement code, and the animation int is
        // forwarded without range checks.
        obj_VidCoin.Call ("playAdForPlacement", jo, placementCode, animation);

        }
    }
  }

  public static void SetVerboseTag(bool verbose)
  {
    using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
    {
        using (AndroidJavaClass cls_VidCoin = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin")) {
        AndroidJavaObject obj_VidCoin = cls_VidCoin.CallStatic<AndroidJavaObject>("getInstance");
        obj_VidCoin.Call ("setVerboseTag", verbose);
        }
    }
  }

  /// <summary>
  /// A null dictionary throws at the first ContainsKey call.
  /// </summary>
  public static void UpdateUserDictionary(Dictionary<string, string> userDictionary)
  {
    using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
    {
        using (AndroidJavaClass cls_VCUnityBridge = new AndroidJavaClass ("com.vidcoin.unitybridge.VCUnityBridge")) {

          // Any key absent from the dictionary is sent as an empty string rather than omitted.
          string userGameId = string.Empty;
          string gender = string.Empty;
          string birthYear = string.Empty;
          if(userDictionary.ContainsKey("userGameId"))
            userGameId = userDictionary["userGameId"];
            
          if(userDictionary.ContainsKey("birthYear"))
            birthYear = userDictionary["birthYear"];
            
          if(userDictionary.ContainsKey("gender"))
            gender = userDictionary["gender"];
          // Argument order is userGameId, birthYear, gender, which differs from the order the
          // locals are declared.
          cls_VCUnityBridge.CallStatic("UpdateUserInfos", userGameId, birthYear, gender);
        }
    }
  }

  }
