/*
 * Fills a scrollable endless-mode leaderboard. Start finds the DataTransfer backend, requests the
 * board, clones the first row under "Contents" until NoResults rows exist, and hides the content
 * until data arrives. ReceiveLeaderBoard parses the JSON reply keyed PLACE1, PLACE2 and so on,
 * fills rows through SetEntry, then shows the content and scrolls it to the top. Opening the
 * window also resets the scroll position.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;
using System.Collections.Generic;
using RalraRix.UI;

public class LeaderBoardWindow : MonoBehaviour {
	/// <summary>
	/// Counts all rows including the template row, so Start clones NoResults - 1 more.
	/// </summary>
	public int NoResults = 10;
    public List<LeaderBoardEntry> Entries = new List<LeaderBoardEntry>();
    GameObject slotPrefab;
    Transform _content;
		
    Backend.DataTransfer db;
	void Start(){
		db = FindObjectOfType<Backend.DataTransfer>();
		// Without a backend no rows are built and no callback is subscribed.
		if (db == null){
			Logger.Log(Logger.Channel.Bratenor, "No connection!");
			return;
		}

		db.GetLeaderboard("ENDLESS");
		db.LeaderBoardCallBack += ReceiveLeaderBoard;
		
        _content = FindUtilities.SearchHierarchyForTransform(transform, "Contents");
        if (_content != null && _content.childCount > 0)
        {
            contentCG = _content.GetComponent<CanvasGroup>();

            if (contentCG)
            {
                // Keeps the content transparent so that blank rows stay hidden until
                // ReceiveLeaderBoard sets alpha back to 1.
                contentCG.alpha = 0;
            }

            // The first existing child serves both as a visible row and as the template for the
            // clones.
            slotPrefab = _content.GetChild(0).gameObject;
            if (slotPrefab != null)
            {
                var entry = slotPrefab.GetComponent<LeaderBoardEntry>();
                entry.parentW = this;
                Entries.Add(entry);
            }
        }

		if (slotPrefab != null){
			for (int i=0;i<NoResults-1;i++)
            {
				var slot = Instantiate(slotPrefab);
                slot.transform.SetParent(_content);
                // Reset to one because SetParent here keeps the world scale, which would otherwise
                // change the row's local scale under a scaled canvas.
                slot.transform.localScale = Vector3.one;
				var entry = slot.GetComponent<LeaderBoardEntry>();
				entry.parentW = this;
                Entries.Add(entry);
			}
		}
        var wb = GetComponent<WindowBase>();
        wb.OpenCloseEvent += (val) =>
        {
            if (val)
            {
                ResetContentPos();
            }
        };
	}

    void ReceiveLeaderBoard(string val)
    {
        var json = SimpleJSON.JSONNode.Parse(val);
        for (int i = 0; i < json.Count; i++)
        {
            // Places are one-based: index 0 reads "PLACE1" and fills Entries[0].
            string key = "PLACE" + (i + 1);
            string name = json[key]["PLAYER"];
            if (name == string.Empty)
            {
                name = "Unspecified";
            }
            int score = json[key]["SCORE"].AsInt;
            var character = (string)json[key]["CHARACTER"];
            // A null character name falls back to "Blobsy", just as an empty player name becomes
            // "Unspecified".
            if (character == null)
            {
                character = "Blobsy";
            }
            SetEntry(i, score, name, character);
        }

        if (contentCG)
        {

            contentCG.alpha = 1;
        }
        ResetContentPos();
    }
    /// <summary>
    /// Resets the position of the scroll content.
    /// </summary>
    private void ResetContentPos()
    {
        Vector3 p = _content.localPosition;
        p.y = 0;
        _content.localPosition = p;
    }

    public void SetEntry(int index, int score, string playerName, string character="Blobsy"){
        // Indexes past the built rows are ignored, so a reply longer than NoResults is cut off.
        if (Entries.Count > index)
        {
            int plc = index + 1;
            var actualname = "<color=green>" + playerName + "</color>";
			// Uses rich text, e.g. index 1 with name Player gives "2nd.
			// <color=green>Player</color>".
			Entries[index].SetEntry(score, plc.ToString() + GetEndString(plc) + " " + actualname, character);
		}
	}

	string GetEndString(int index)
	{
		// Any place above 3 gets "th.", e.g. 4 gives "4th.".
		switch (index)
		{
			case 1: return "st.";
			case 2: return "nd.";
			case 3: return "rd.";
			default: return "th.";
		}
	}

    CanvasGroup contentCG;
}
