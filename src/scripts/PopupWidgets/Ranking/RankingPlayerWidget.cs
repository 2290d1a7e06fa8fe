/*
 * Shows one friend row, either as a ranking entry or as a friends-list entry with challenge,
 * invite and change-room buttons. OnAwake subscribes to the player's friend updates, wires the
 * buttons and finds the avatar; Init stores the friend, z, mode and position and draws the row
 * through UpdateWidget, which runs again on every friends update. OnDie removes the subscription.
 * Button handlers read this.friend when touched, so they act on the latest data.
 */
using TaldaRio;
using TaldaRio.Extensions;

public class RankingPlayerWidget : Node
{
    Friend friend;
    bool ranking;
    int pos;
    float heightAvatar;
    Avatar avatar;

    protected override void OnAwake()
    {
        base.OnAwake();

        // Removing before adding keeps a single subscription; OnDie removes it again.
        gameClient.Player.OnFriendsUpdated -= this.OnFriendsUpdated;
        gameClient.Player.OnFriendsUpdated += this.OnFriendsUpdated;

        // UpdateWidget offsets the avatar by a fraction of this height.
        heightAvatar = this.GetComponent<UnityEngine.Renderer>().bounds.size.y;
        
        this.GetChildButton("ButtonChallenge").OnTouched += delegate(Button b) { 
                                                                       this.RequestChallenge(); 
                                                                   };

        this.GetChildButton("ButtonInvite").OnTouched += delegate(Button b) { this.RequestInvite(); };

        {
            Button button = GetChildButton("ButtonChangeRoom");
            button.OnTouched += (Button b) =>
                {
                    // Migrates only for an online friend whose server matches a known host that is
                    // not the current one; the current host shows AlreadyInSameRoom, and every
                    // other case shows RoomNotAvailable.
                    if( this.friend != null && this.friend.Online )
                    {
                        HostItem host = this.gameClient.FindHostWithId(this.friend.Server);
                        if( host != null )
                        {
                            if(! host.IsCurrentHost() )
                            {
                                GameController.Instance.Connection.MigrateHost(host, null);  
                            }
                            else 
                            {
                                ShowErrorMessage("RankingPlayerWidget.AlreadyInSameRoom", PopupError.FeedbackType.Neutral);
                            }
                        }
                        else 
                        {
							ShowErrorMessage("RankingPlayerWidget.RoomNotAvailable", PopupError.FeedbackType.Error); 
                        }
                    }
                    else 
					{
						ShowErrorMessage("RankingPlayerWidget.RoomNotAvailable", PopupError.FeedbackType.Error);
                    }
                };
            button.BlockInput = true;
            // UpdateWidget uses this avatar, so OnAwake must run before Init.
            avatar = this.GetComponent<Avatar>();
        }
    }

    protected override void OnDie()
    {
        base.OnDie();
        gameClient.Player.OnFriendsUpdated -= this.OnFriendsUpdated;
    }

    public void Init(Friend friend, int defaultZ, bool ranking, int pos)
    {
        this.friend = friend;
        this.defaultZ = defaultZ;
        this.ranking = ranking;
        this.pos = pos;

        this.UpdateWidget();
    }

    void UpdateWidget()
    {
        // The avatar gets a Vector2 whose y is 26% of the height measured in OnAwake, and a z of
        // defaultZ + 1.
        this.avatar.InitImage(
            this.friend.TalsavikId,
            0.77f,
            0.77f,
            0.0f,
            new UnityEngine.Vector2(
        0.0f,
            heightAvatar * 0.26f),
            "Game popups",
            defaultZ+1); 
        
        // A null real name shows a single space.
        GetChildLabel("LabelName").text = friend.Realname != null ? friend.Realname : " ";
        GetChildLabel("LabelWeekExp").text = friend.WeekPoints.ToStringLocale() + " XP";
        GetChildLabel("LabelTotalExp").text = friend.TotalPoints.ToStringLocale() + " XP";
        GetChildLabel("LabelLevel").text = friend.Level.ToString();
        
        if(this.ranking)
        {
            this.GetChildButton("ButtonChallenge").gameObject.SetActive(false);
            this.GetChildButton("ButtonChangeRoom").gameObject.SetActive(false);
            this.GetChildButton("ButtonInvite").gameObject.SetActive(false);
            this.GetChildLabel("LabelInGame").gameObject.SetActive(false);
            this.GetChildSprite("SpriteOnline").gameObject.SetActive(false);
            // pos is zero-based: pos 0 to 2 pick sprites number1 to number3, and every later row
            // uses number4 with the number in LabelPosition, e.g. pos 7 shows number4 and label 8.
            this.GetChildSprite("SpritePosition").SetSprite("number"+ ( pos < 3 ? (pos+1).ToString() : "4" ));
            tk2dTextMesh labelPosition = this.GetChildLabel("LabelPosition");
            labelPosition.gameObject.SetActive(pos >= 3);
            labelPosition.text = (pos+1).ToString();
        }
        else
        {
            this.GetChildSprite("SpritePosition").gameObject.SetActive(false);
            this.GetChildLabel("LabelTitleTotal").gameObject.SetActive(false);
            this.GetChildButton("ButtonChallenge").gameObject.SetActive(true);
            this.GetChildButton("ButtonChangeRoom").gameObject.SetActive(true);
            this.GetChildButton("ButtonInvite").gameObject.SetActive(true);
            this.GetChildLabel("LabelInGame").gameObject.SetActive(true);
            
            // Resulting friend-list rows: online in a room whose "g" is true shows only the
            // in-game label; online in a room without it shows only Challenge; online with no room
            // shows only ChangeRoom; offline shows only Invite.
            if(friend.Online) 
            {
                this.GetChildSprite("SpriteOnline").SetSprite("conectado_on");
                if(friend.Room != null){
                    if(friend.Room.GetBool("g"))
                    {
                        this.GetChildButton("ButtonChallenge").gameObject.SetActive(false);
                        this.GetChildButton("ButtonChangeRoom").gameObject.SetActive(false);
                        this.GetChildButton("ButtonInvite").gameObject.SetActive(false);
                    }
                    else 
                    {
                        this.GetChildLabel("LabelInGame").gameObject.SetActive(false);
                        this.GetChildButton("ButtonChangeRoom").gameObject.SetActive(false);
                        this.GetChildButton("ButtonInvite").gameObject.SetActive(false);
                    }
                }
                else 
                {
                    this.GetChildLabel("LabelInGame").gameObject.SetActive(false);
                    this.GetChildButton("ButtonChallenge").gameObject.SetActive(false);
                    this.GetChildButton("ButtonInvite").gameObject.SetActive(false);
                }
            } 
            else 
            {
                this.GetChildSprite("SpriteOnline").SetSprite("conectado_off");
                this.GetChildButton("ButtonChallenge").gameObject.SetActive(false);
                this.GetChildButton("ButtonChangeRoom").gameObject.SetActive(false);
                this.GetChildLabel("LabelInGame").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces the stored friend with the entry having the same TalsavikId; if none matches the
    /// old data stays, and the row is redrawn either way.
    /// </summary>
    void OnFriendsUpdated()
    {
        for(int i = 0; i < this.gameClient.Player.Friends.Count; i++)
        {
            Friend friend = gameClient.Player.Friends[i];
            if(friend.TalsavikId == this.friend.TalsavikId)
            {
                this.friend = friend;
                break;
            }
        }
        this.UpdateWidget();
    }

    void RequestChallenge()
    {
        // Sends a game invite addressed by the friend's nickname.
        GameController.GetInstance().Client.RequestInvite(this.friend.Nickname, null);
    }

    void RequestInvite()
    {
        // Sends a Facebook invitation with the localized text to the friend's PlatformId; the
        // result is ignored.
        GameController.GetInstance().FBController.SendInvitation(Locales.Instance.Get("Facebook.Invitation"), new string[] {this.friend.PlatformId.ToString()}, (bool res) => {});
    }
}
