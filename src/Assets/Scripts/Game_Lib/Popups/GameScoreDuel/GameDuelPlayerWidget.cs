/*
 * Shows a duel player's nickname, level and avatar. SetAvatar places the avatar relative to the
 * widget's own frame sprite.
 */
using UnityEngine;
using TaldaRio;

public class GameDuelPlayerWidget: Node {


    protected override void OnAwake() {
        base.OnAwake();
    }

    public void Init(long talsavikId, string nickName, long level) {
        GetChildLabel("LabelNickname").text = nickName;
        GetChildLabel("LabelLevel").text = level.ToString();
        SetAvatar(talsavikId);
    }

    public void SetAvatar(long talsavikId) {
        tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();

        // Dividing world bounds by local scale gives the unscaled size. For example, bounds of 2.0
        // at scale 0.5 give w 4 and an x offset of 0.04.
        float w = sprite.GetComponent<Renderer>().bounds.size.x * (1f / sprite.gameObject.transform.localScale.x);
        float h = sprite.GetComponent<Renderer>().bounds.size.y * (1f / sprite.gameObject.transform.localScale.y);
        float scale = 1.7f;
        
        // The sorting order is one below the frame sprite's.
        gameObject.GetComponent<Avatar>().InitImage(talsavikId, scale, scale, 
                                                        0f, new Vector2(w * 0.01f, h * 0.092f),
                                                        "Game popups", sprite.SortingOrder - 1);
    }
}
