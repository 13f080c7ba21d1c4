/*
 * Shows the stored endless-mode high score in the child "Score" text. Awake finds the text so that
 * Start can fill it, e.g. 12345 shows as "12,345".
 */
using BranoRix.Utilities;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class EndlessMapWindow : MonoBehaviour
{
    private Text _highscore;

    // Use this for initialization
    private void Awake()
    {
        _highscore = FindUtilities.SearchHierarchyForComponent<Text>(transform, "Score");
    }

    private void Start()
    {
        int highScore = SlimeTools.GM.EndlessHighScore;

        _highscore.text = highScore.ToString("n0", CultureInfo.InvariantCulture);
    }
}
