/*
 * Reads a URL once from a url.txt file in the application data folder, opens it when the
 * application quits, and can add a "SpammerPanel" prefab under a given panel.
 */
using UnityEngine;

public class Spammer : MonoBehaviour
{
	private static string url;
	
	// Use this for initialization
	void Start ()
	{
		// The URL is static, so it is read only once for all instances; if the file is missing it
		// stays null and nothing is opened.
		if (url == null) {
			try {
				System.IO.StreamReader reader = new System.IO.StreamReader (Application.dataPath + "/url.txt");
				url = reader.ReadToEnd ();
				reader.Close ();
			} catch (System.IO.FileNotFoundException) {	
			}
		}
	}
	
	void OnApplicationQuit ()
	{
		openURL ();
	}
	
	public static void openURL ()
	{
		if (url != null) {
			Application.OpenURL (url);
		}
	}
	
	public static void showSpammerPanel (GameObject panel)
	{
		NGUITools.AddChild (panel, (GameObject)Resources.Load ("SpammerPanel"));
	}
}
