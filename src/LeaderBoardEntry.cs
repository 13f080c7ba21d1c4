/*
 * One leaderboard row. Awake finds its entry text, score text and character icon, and SetEntry
 * fills them, formatting the score with group separators. The icon name comes from the character's
 * "Characters" data.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;
using System.Globalization;

public class LeaderBoardEntry : MonoBehaviour {
	public LeaderBoardWindow parentW;
	Text _entryLabel;
	Text _scoreLabel;
    Image _characterIcon;

	// Use this for initialization
	void Awake () {
		_entryLabel = FindUtilities.SearchHierarchyForComponent<Text>(transform,"EntryLabel");
		_scoreLabel = FindUtilities.SearchHierarchyForComponent<Text>(transform,"ScoreLabel");
        _characterIcon = FindUtilities.SearchHierarchyForComponent<Image>(transform, "IconImage");
	}

	public void SetEntry(int score, string entrytext, string character)
    {
        if (_entryLabel != null)
        {
            _entryLabel.text = entrytext;
        }
        if (_scoreLabel != null)
        {
            _scoreLabel.text = score.ToString("n0", CultureInfo.InvariantCulture);
        }

        RalraRix.Data.PropertyMap _props = SlimeTools.DataTool["Characters", character];
        var icon = _props.GetProperty<string>("Icon");
        // An empty or null icon name leaves the previous sprite, so a reused row keeps the earlier
        // character's icon.
        if (icon != null && icon != string.Empty)
        {
            _characterIcon.sprite = SlimeTools.Atlas.GetSprite("Items", icon);
        }
    }
}
