// Stands in for the VidCoin video ads SDK for Android (reached through the engine stand-in's Android bridge): it
// starts, takes the user's details and has no video for any placement. Nothing goes on a network.
namespace com.vidcoin.sdkandroid.extensions
{
	public class VidCoin
	{
		static VidCoin instance;

		public string GameId { get; private set; }

		public static VidCoin getInstance() { return instance ?? (instance = new VidCoin()); }

		public void init(object activity, string gameId) { GameId = gameId; }
		public void setVidCoinCallBack(object callback) { }
		public void setVerboseTag(bool verbose) { }
		public bool videoIsAvailableForPlacement(string placementCode) { return false; }
		public void playAdForPlacement(object activity, string placementCode, int animation) { }
	}
}

namespace com.vidcoin.unitybridge
{
	// Hands the SDK's events to the game
	public class VCUnityBridge
	{
		public static VCUnityBridge INSTANCE;

		public string UserGameId, BirthYear, Gender;

		public static void InitializeInstance() { INSTANCE = INSTANCE ?? new VCUnityBridge(); }

		public static void UpdateUserInfos(string userGameId, string birthYear, string gender)
		{
			INSTANCE.UserGameId = userGameId;
			INSTANCE.BirthYear = birthYear;
			INSTANCE.Gender = gender;
		}
	}
}
