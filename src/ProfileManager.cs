/*
 * Stores the player nicknames and the last selected nickname in PlayerPrefs. Nicknames are saved
 * as a JSON object keyed by list position and are read back from the decoded values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ProfileManager
{
	const string NICKNAMES_PROFILE = "nicknames profile";
	const string NICKNAMES_HASH = "nicknames hash";
	const string SELECTED_PLAYER = "last selected player";
	
	public static void SaveSelectedPlayer(string nickname)
	{
		PlayerPrefs.SetString(SELECTED_PLAYER, nickname);
	}
	
	public static string LoadSelectedPlayer()
	{
		return PlayerPrefs.GetString(SELECTED_PLAYER);
	}
	
	public static void SavePlayer(List<string> nicknames)
	{
		var hashtable = new Hashtable();
		var count = 0;
		
		foreach( var nickname in nicknames )
		{
			hashtable.Add(count, nickname);
			count++;
			Debug.Log( hashtable );
		}		
		// The whole list replaces the stored one, then PlayerPrefs.Save writes it to disk.
		PlayerPrefs.SetString(NICKNAMES_PROFILE, MiniJSON.JsonEncode(hashtable));
		
		SaveAllData();
	}		
	
	public static List<string> LoadPlayers()
	{
		var hashSerialize = PlayerPrefs.GetString( NICKNAMES_PROFILE );
		var list = (Hashtable)MiniJSON.JsonDecode(PlayerPrefs.GetString( NICKNAMES_PROFILE ));
		var back = new List<string>();
		// A null decode result yields an empty list.
		if( list == null )
			return back;
		// Entries come back in Hashtable enumeration order.
		foreach(DictionaryEntry entry in list)
		{
			
			Debug.Log(entry.Value);
				back.Add( entry.Value as string );
		}
			
		return back;
	}
	
	static void SaveAllData()
	{
		PlayerPrefs.Save();
	}
}
