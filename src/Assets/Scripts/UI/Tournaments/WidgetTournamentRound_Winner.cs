/*
 * Shows a round winner with the prize list. The coin and credit labels take the value of the last
 * matching benefit, and only the first three item benefits get sprites, in VirtualRewardPosition0
 * to VirtualRewardPosition2.
 */
using System.Collections.Generic;
using UnityEngine;
using TaldaRio.Extensions;

namespace TaldaRio.Tournaments
{
    public class WidgetTournamentWinner : Node
    {
        public void Init(TournamentPlayer player, List<Benefit> benefits)
        {
            GetChildGameObject("Player").GetComponent<WidgetTournamentPlayer>().Init(player);
            int items = 0;
            for (int i = 0; i < benefits.Count; i++ )
            {
                Benefit benefit = benefits[i];
                if (benefit.IsCoins())
                {
                    GetChildLabel("LabelCoins").text = benefit.IntValue.ToStringLocale();
                }
                else if (benefit.IsCredits())
                {
                    GetChildLabel("LabelCredits").text = benefit.IntValue.ToStringLocale();
                }
                else if (benefit.IsItem() && items < 3)
                {
                    Item item = benefit.GetValue() as Item;
                    RemoteSprite remoteSprite = GetChildGameObject("VirtualRewardPosition" + items.ToString()).GetComponent<RemoteSprite>();
                    remoteSprite.SetSprite(item.StoreGraphic);
                    items++;
                }
            }
        }

    }
}
