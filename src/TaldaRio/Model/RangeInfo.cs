/*
 * A read-only view of a wrapped SFS object that describes a level range: title, description,
 * minimum and maximum level, and several bonus multipliers. Each property reads rawObj on every
 * access, so the values always follow the current underlying object.
 */
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.Helpers.CrossPlatform;
using Sfs2X.Entities.Data;

namespace TaldaRio
{
    public class RangeInfo : SFSObjectWrapper<RangeInfo>
    {
        public RangeInfo(object obj) : base(obj)
        { }

        public string Title { get { return rawObj.GetString("title", string.Empty); } }
        public string Description { get { return rawObj.GetString("description", string.Empty); } }

        /// <summary>
        /// Every multiplier falls back to 1 when its key is absent, so a missing entry leaves the
        /// scaled amount unchanged.
        /// </summary>
        public double CurrencyPackMult { get { return rawObj.GetDouble("multiplier.currencyPack", 1); } }
        public double DailyBonusMult { get { return rawObj.GetDouble("multiplier.dailyBonus", 1); } }
        public double FastPromoMult { get { return rawObj.GetDouble("multiplier.fastPromo", 1); } }
        public double FreeCoinsMult { get { return rawObj.GetDouble("multiplier.freeCoins", 1); } }
        /// <summary>
        /// The key is prefixed with the current game id, so game id 7 reads "7.multiplier.special".
        /// </summary>
        public double SpecialGameMult { get { return rawObj.GetDouble(string.Format("{0}.multiplier.special", GameClient.Instance.IdVideoGame), 1); } }

        /// <summary>
        /// Both level bounds fall back to 0 when absent.
        /// </summary>
        public int MinLvl { get { return rawObj.GetInt("min", 0); } }
        public int MaxLvl { get { return rawObj.GetInt("max", 0); } }

        public override void UpdateObject()
        {
            base.UpdateObject();
        }
    }
}
