/*
 * Fills one day tile of the daily bonus popup from a day type, reward amount, price type and day
 * number. typeDay is read by sign: below zero the reward is hidden in favour of the check mark,
 * zero marks today with the arrow, and one labels tomorrow. Every value other than zero greys the
 * tile through UnselectDay.
 */
using UnityEngine;
using TaldaRio;
using TaldaRio.Extensions;

public class DailyBonusDayWidget: Node {
    public ShaderPreset UnselectedPreset;
    public ShaderPreset CollectedDayPreset;

    public void updateInfo(int typeDay, int value, string priceType, int num) {
        tk2dTextMesh day_title = GetChildLabel("LabelDayTitle");
        day_title.text = string.Format("{0} {1}", Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("PopupDailyBonus.day"), num);

        // Zero and negative days both get the collected title preset.
        if (typeDay <= 0) {
            day_title.GetComponent<CustomShader>().SetPreset(this.CollectedDayPreset);
        }

        tk2dSprite sprite_reward = GetChildSprite("Reward");
        // Coins pick a sprite per day number, so num 3 gives coinsDay3. Credits and any other
        // price type use fixed icons.
        if ("lobby.coins".Equals(priceType)) {
            sprite_reward.SetSprite("coinsDay" + num);
        } else if ("lobby.credits".Equals(priceType)) {
            sprite_reward.SetSprite("myCreditsIcon");
        } else {
            sprite_reward.SetSprite("chestIcon");
        }

        tk2dTextMesh label_amount = GetChildLabel("LabelAmount");
        // A zero amount hides the label. A nonzero amount only sets the text and does not
        // reactivate a label hidden earlier.
        if (value == 0) {
            label_amount.gameObject.SetActive(false);
        }
        if (value != 0) {
            label_amount.text = value.ToStringLocale();
        }

        if (typeDay >= 0) {
            GetChildSprite("RewardCheck").gameObject.SetActive(false);
        } else {
            sprite_reward.gameObject.SetActive(false);
            label_amount.gameObject.SetActive(false);
        }

        tk2dSprite sprite_arrow = GetChildSprite("Arrow");
        sprite_arrow.gameObject.SetActive(false);

        if (typeDay == 0) {
            tk2dTextMesh day_today = GetChildLabel("LabelToday");
            day_today.text = Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("PopupDailyBonus.today");
            sprite_arrow.gameObject.SetActive(true);
        } else if (typeDay == 1) {
            tk2dTextMesh day_today = GetChildLabel("LabelToday");
            day_today.text = Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("PopupDailyBonus.tomorrow");
            UnselectDay();
        } else {
            UnselectDay();
            GetChildLabel("LabelToday").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Swaps the tile background to the unselected box and gives the amount label the
    /// UnselectedPreset shader.
    /// </summary>
    private void UnselectDay() {
        tk2dSprite sprite_day = this.GetComponent<tk2dSprite>();
        tk2dTextMesh amount = this.GetChildLabel("LabelAmount");
        sprite_day.SetSprite("boxDayUnselected");
        amount.GetComponent<CustomShader>().SetPreset(UnselectedPreset);
    }
}
