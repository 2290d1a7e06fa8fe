using System.Collections;
using System.Collections.Generic;
using TaldaRio.UI.UITypes;
using Sfs2X.Entities.Data;
using UnityEngine;
using TaldaRio.Extensions;
using TaldaRio.Helpers.CrossPlatform;

/// <summary>
/// Holds server data both as an ISFSObject and as a Hashtable built from it. Subclasses fill their
/// fields in UpdateObject.
/// </summary>
public abstract class SFSObjectWrapper<T> : DataProvider where T : class
{	
	protected ISFSObject rawObj;
	protected Hashtable rawHash;
	  
    /// <summary>
    /// Null or unsupported input gives an empty object and hash instead of throwing.
    /// </summary>
    public SFSObjectWrapper(object obj)
    {
	    rawObj = InitObject(obj);
		
	    if (rawObj == null)
	    {
		    Debug.LogWarning(string.Format("SFSObjectWrapper<{0}> can not be loaded from invalid data. Using empty SFSObject.", typeof(T)));
		    rawObj = new SFSObject();
		    rawHash = new Hashtable();
	    }
	    else
	    {
		    try
		    {
			    // The hash is parsed from a JSON string, so changing it leaves rawObj unchanged.
			    rawHash = ToJson().FromJSONString();
		    }
		    catch (System.Exception e)
		    {
			    Debug.LogWarning("If you read this, you've to fix it. God bless you. " + e);
			    rawHash = new Hashtable();
		    }

	    }
	    
	    // Runs last so that overrides can read a populated rawHash.
	    UpdateObject();
    }

	/// <summary>
	/// With null, the current data is kept and only UpdateObject runs again.
	/// </summary>
	public void Refresh(object obj = null)
	{
		if (obj != null)
		{
			rawObj = InitObject(obj);

			if (rawObj == null)
			{
				Debug.LogWarning(string.Format("SFSObjectWrapper<{0}> can not be loaded from invalid data. Using empty SFSObject.", typeof(T)));
				rawObj = new SFSObject();
				rawHash = new Hashtable();
			}
			else
			{
				try
				{
					rawHash = ToJson().FromJSONString();
				}
				catch (System.Exception e)
				{
					Debug.LogWarning("If you read this, you've to fix it. God bless you. " + e);
					rawHash = new Hashtable();
				}

			}
		}

		UpdateObject();
	}
	  
    /// <summary>
    /// Accepts an ISFSObject as is, a Hashtable or a JSON string. Anything else returns null.
    /// </summary>
    protected ISFSObject InitObject(object obj)
    {
	    var sfso = obj as ISFSObject;
	    if (sfso != null) return sfso;
		
	    var hash = obj as Hashtable;
	    if (hash != null) return SerializeFromHash(hash);
		
	    var json = obj as string;
	    if (json != null) return SerializeFromJson(json);
	    
	    return null;
    }

    public virtual void UpdateObject()
    { 
	    SetDirty(true);
    }
	/// <summary>
	/// Obsolete as an error, so any call fails to compile.
	/// </summary>
	[System.Obsolete("Please use 'UpdateObject()' instead", true)]
	public virtual void UpdateObject(ISFSObject obj)
	{ }

	public virtual ISFSObject SerializeFromHash(Hashtable hash)
	{
		return hash.ToSfsObject();
	}

	public virtual ISFSObject SerializeFromJson(string json)
	{
		return json.ToSfsObject();
	}

	public virtual ISFSObject GetRawObject()
	{
		return rawObj;
	}

	public virtual Hashtable GetRawHash()
	{
		return rawHash;
	}
	 
	public string ToJson()
	{
		return rawObj.ToJsonX();
	}
	  
	public Hashtable ToHash()
	{
		return rawHash;
	}
	  
	public string GetDump()
	{
		return rawObj == null ? "Raw Object is null" : rawObj.GetDump();
	}

	public override string ToString()
	{
		return string.Format("{0}: {1}", typeof(T).ToString(), GetDump());
	}

	/// <summary>
	/// Takes the text after prefix, or the whole string if prefix is absent, drops the dots and
	/// parses ignoring case. For example, prefix "item." and "item.gold" give "gold". Unmatched
	/// names fall back to the "unkown" member.
	/// </summary>
	public TEnum ParseTypeString<TEnum>(string prefix, string typeStr)
	{
		var pfxIndex = typeStr.IndexOf(prefix);
		var enumStr = typeStr.Substring(pfxIndex != -1 ? (pfxIndex + prefix.Length) : 0).Replace(".", string.Empty);
		try
		{
			return (TEnum)System.Enum.Parse(typeof(TEnum), enumStr, true);
		}
		catch (System.ArgumentException)
		{
			return (TEnum)System.Enum.Parse(typeof(TEnum), "unkown", true);
		}
	}

	public static IEnumerable<T> EnumerateFromArray(ISFSArray array)
	{
		for (var i = 0; i < array.Size(); i++)
		{
			var sfsObj = array.GetObject(i, null);
			// Null entries stay null in the output, so indices match the array.
			yield return sfsObj != null ? (T)System.Activator.CreateInstance(typeof(T), sfsObj) : null;
		}
	}

	public static List<T> CreateFromArray(ISFSArray array)
	{
		var ret = new List<T>(array.Count);
		ret.AddRange(EnumerateFromArray(array));
		return ret;
	}

	/// <summary>
	/// Unlike the ISFSArray overload, this skips items that are not Hashtables, so output positions
	/// can shift.
	/// </summary>
	public static List<T> CreateFromArray(ArrayList array)
	{
		var ret = new List<T>(array.Count);
		for (var i = 0; i < array.Count; i++)
		{
			var h = array[i] as Hashtable;
			if (h != null)
			{
				var o = CreateOrNull(h);
				if (o != null) ret.Add(o);
			}
		}
		return ret;
	}

    public static T CreateOrNull(object obj)
    {
	    if (obj != null)
	    {
		    // T needs a public constructor that takes one object argument.
		    return (T)System.Activator.CreateInstance(typeof(T), obj);
	    }
	    else
	    {
		    return null;
	    }
    }
}
