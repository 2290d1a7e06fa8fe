/*
 * The top-level preferences object, which nests Tutorial and Audio wrappers and mirrors their
 * hashtables into its own as JSON strings. UpdateObject builds both children from the "tutorial"
 * and "audio" entries, falling back to an empty JSON object, then writes their state back. Each
 * setter changes a child and re-serializes it, so this hashtable, which is what gets posted,
 * reflects the change.
 */
using TaldaRio.Helpers.CrossPlatform;
using TaldaRio.Extensions;

namespace TaldaRio.Model.UserConfig
{
    public class UserConfig : SFSObjectWrapper<UserConfig>
    {   
	    public Tutorial Tutorial {get; private set;}
	    public Audio Audio { get; private set; }

        public UserConfig(object obj) : base(obj)
        { }

        public override void UpdateObject()
        {
            base.UpdateObject();
            
            // Both children are rebuilt on every UpdateObject, so child references taken earlier
            // no longer track this object.
            Tutorial = new Tutorial(rawHash.Get("tutorial", "{}"));
            Audio = new Audio(rawHash.Get("audio", "{}"));
            UpdateRawHashWithClassValues();
        }

	    public void SetTutorialStep(int step)
	    {
			Tutorial.SetTutorialStep(step);
		    UpdateRawHashWithClassValues();
	    }
	    
	    public void SetAudio(bool music, bool fx)
	    {
		    Audio.Music = music;
		    Audio.Fx = fx;
		    Audio.UpdateHashKey("music", music);
		    Audio.UpdateHashKey("fx", fx);
		    UpdateRawHashWithClassValues();
	    }

	    /// <summary>
	    /// Stores each child as a JSON string rather than a nested table. For example, "audio"
	    /// becomes a string holding the music and fx flags.
	    /// </summary>
	    private void UpdateRawHashWithClassValues()
	    {
		    if (!rawHash.Contains("tutorial"))
			    rawHash.Add("tutorial", Tutorial.GetRawHash().ToJSONString());
		    else rawHash["tutorial"] = Tutorial.GetRawHash().ToJSONString();
		    
		    if (!rawHash.Contains("audio"))
			    rawHash.Add("audio", Audio.GetRawHash().ToJSONString());
		    else rawHash["audio"] = Audio.GetRawHash().ToJSONString();
		    
	    }
    }
}
