/*
 * Holds the music and sound-effect toggles from a wrapped hashtable, both defaulting to true, and
 * writes any missing key back so the hashtable carries both.
 */
using TaldaRio.Extensions;
using TaldaRio.Helpers.CrossPlatform;
using Sfs2X.Entities.Data;

namespace TaldaRio.Model.UserConfig
{
	public class Audio : SFSObjectWrapper<Audio>
	{
		
		/// <summary>
		/// Setting these fields alone leaves rawHash untouched, so UpdateHashKey has to follow, as
		/// UserConfig.SetAudio does.
		/// </summary>
		public bool Music;
		public bool Fx;
		
       public Audio(object obj) : base(obj)
       { }

		
		    public override void UpdateObject()
		    {
			    base.UpdateObject();
			    
			    Music = rawHash.Get("music", true);
			    Fx = rawHash.Get("fx", true);
			    
			    // Writing the defaults back keeps both keys present when UserConfig serializes
			    // this hashtable to JSON.
			    if (!rawHash.Contains("music"))
			    {
				    rawHash.Add("music", Music);
			    }
			    
			    if (!rawHash.Contains("fx"))
			    {
				    rawHash.Add("fx", Fx);
			    }
		    }
		
		    /// <summary>
		    /// Adds the key if it is missing, otherwise replaces its value.
		    /// </summary>
		    public void UpdateHashKey(object key, object value)
		    {
			    if (!rawHash.Contains(key))
			    {
				    rawHash.Add(key, value);
			    }
			    else rawHash[key] = value; 
		    }
		
	}
}
