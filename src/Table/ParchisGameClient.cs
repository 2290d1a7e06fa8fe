/*
 * Parchis game client that stores the new table mode preference in user settings, reports changes
 * to it as an analytics event, shows a one-time advice popup about the mode, and sends pawn moves
 * to the room as a three-byte array. The settings listener is added in OnStart and removed in
 * OnShutdown, so mode events are sent only while the client is running. On login, a new player
 * gets the advice flag set, so ShowConditionalNewModeAdvice never shows them the popup.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using TaldaRio;
using TaldaRio.DeltaDNA;
using TaldaRio.Events;
using TaldaRio.UserSettings;

public class ParchisGameClient : GameClient
{
	/// <summary>
	/// Defaults to true when the setting has never been stored.
	/// </summary>
	public static bool UseNewMode
	{
		get
		{
			return UserSettingsManager.GetSettingsValue(PARCHIS_PLAYER_CONFIG_NEWMODE, true);
		}
		set
		{
			UserSettingsManager.SetSettingsValue(PARCHIS_PLAYER_CONFIG_NEWMODE, value);
		}
	}

	public const string PARCHIS_PLAYER_CONFIG_NEWMODE = "user.config.parchis.newmode";
	public const string PARCHIS_NEW_MODE_SHOWN = "user.config.newmodeadviceshown";

	protected override void OnStart()
	{
		base.OnStart();

		GlobalEventManager.AddListener<SettingsChangedEvent>(OnSettingsChangedEvent);
	}

	protected override void OnShutdown()
	{
		base.OnShutdown();

		GlobalEventManager.RemoveListener<SettingsChangedEvent>(OnSettingsChangedEvent);
	}
	
	private void OnSettingsChangedEvent(SettingsChangedEvent changedEvent)
	{
		// Only the new mode key triggers an event; any other setting name is ignored.
		switch(changedEvent.Name)
		{
			case PARCHIS_PLAYER_CONFIG_NEWMODE:
				SendParchisModeEvent();
				break;
		}
	}

	protected override void OnLogin(Sfs2X.Core.BaseEvent evt)
	{
		base.OnLogin(evt);

		if (IsNewPlayer)
		{
			// Mark this new mode as shown if the user is new
			UserSettingsManager.SetSettingsValue(PARCHIS_NEW_MODE_SHOWN, true);
		}
	}

	public static void ShowConditionalNewModeAdvice()
	{
		ParchisGameScene parchisGameScene = GameController.GetCurrentScene() as ParchisGameScene;
		// The popup shows only in a Parchis scene with manual absence off, the new mode on and the
		// advice flag unset; the flag is stored afterwards, so it shows at most once.
		if (parchisGameScene && !parchisGameScene.ManualAbsentActive && UseNewMode && !UserSettingsManager.GetSettingsValue(PARCHIS_NEW_MODE_SHOWN, false))
		{
			PopupFactotry<ParchisPopupTableMode>.Show();
			UserSettingsManager.SetSettingsValue(PARCHIS_NEW_MODE_SHOWN, true);
		}
	}

	public void ConfirmEndTurn(byte step)
	{
		// Pawn and die index -1 become byte 255 in SendMove's payload; SkipBlockedTurn sends the
		// same message.
		SendMove(step, -1, -1);
	}

	public void SkipBlockedTurn(byte step)
	{
		SendMove(step, -1, -1);
	}

	public void SendMove(byte step, int pawnIndex, int diceIndex)
	{
		// Payload is [step, pawn, die] under key "m". Each int is cast to byte, so values wrap: -1
		// becomes 255 and 256 becomes 0.
		byte[] stepPawnDie = {step, (byte) pawnIndex, (byte) diceIndex};
		ByteArray stepPawnDieArray = new ByteArray();
		stepPawnDieArray.Bytes = stepPawnDie;

		ISFSObject parameters = SFSObject.NewInstance();
		parameters.PutByteArray("m", stepPawnDieArray);

		smartfox.Send(new ExtensionRequest("o.s", parameters, smartfox.LastJoinedRoom));
	}

	// PROTECTED ------------------------------------------------------------- //

	protected override bool FeaturesTutorial()
	{
		return true;
	}

	// PRIVATES ------------------------------------------------------------- //

	private void SendParchisModeEvent()
	{
		Scene currentScene = GameController.GetCurrentScene();

		EventBuilder builder = new EventBuilder()
			.AddParam("isNew", UseNewMode)
			.AddParam("isGame", currentScene && currentScene.IsGame);

		AddPlayerCustomizations(builder);

		PSDeltaDNA.Instance.SendEvent("parchisTableMode", builder);
	}
	
	/// <summary>
	/// Adds pawnColor as hex only when the local player box is a Parchis box; pawnType is skipped
	/// if its resource name is null or empty.
	/// </summary>
	private void AddPlayerCustomizations(EventBuilder buidler)
	{
		ParchisGameScene scene = GameController.GetCurrentScene() as ParchisGameScene;
		if(scene){
			ParchisWidgetPlayerBox playerBox = scene.LocalPlayerBox as ParchisWidgetPlayerBox;
			if(playerBox)
			{
				buidler.AddParam("pawnColor", playerBox.CurrentColor.ColorToHex());
				if(!string.IsNullOrEmpty(playerBox.PawnResource))
					buidler.AddParam("pawnType", playerBox.PawnResource);
			}
		}
	}
	
}
