/*
 * Circular avatar widget that loads a remote medium avatar into its SpriteRemoteUserAvatar child.
 * With UseLocalPlayerAvatar set, OnStart uses the local player's id; otherwise a caller must call
 * Init.
 */
using UnityEngine;
using TaldaRio;

public class WidgetUserCircleAvatar : Node
{
    public bool UseLocalPlayerAvatar;
    protected override void OnStart()
    {
        base.OnStart();
		if (UseLocalPlayerAvatar)
        	Init(gameClient.GetPlayerTalsavikId());
    }

    // PUBLIC --------------------------------------------------------------------- //
    public void Init(long userId, bool forceUpdate = false)
    {

        GameObject avatarGo = GetChildGameObject("SpriteRemoteUserAvatar");
        // Nothing happens if the child or its AvatarRemoteSprite is missing.
        if (avatarGo)
        {
            AvatarRemoteSprite spriteAvatar = avatarGo.GetComponent<AvatarRemoteSprite>();
            if (spriteAvatar != null)
            {
                spriteAvatar.SetAvatarSprite(userId, AvatarRemoteSprite.AvatarType.MediumAvatar);
            }
        }
    }
}
