/*
 * Displays a round's score, wave, rank and heading in a window. ShowResults fills the labels and
 * keeps the retry callback. Retry calls that callback and closes the window, while Main Menu loads
 * the navigation scene through LoadingScreen and closes. Labels and buttons are found by child
 * name in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;
using RalraRix.UI;
using Backend;
using System.Globalization;
using System;

///-----------------------------------------------------------------------------------------------------
///Result Window -- shows score, wave and rank after a round.
///-----------------------------------------------------------------------------------------------------
public class ResultsWindow : MonoBehaviour
{
  public delegate void CallbackDelegate();
  //private
  Text _score;
  Text _wave;
  Text _rank;
  Text _resultsLabel;
  WindowBase _wb;
  Button _menuBtn;
  Button _retryBtn;
  CallbackDelegate _retry;

  private void Awake()
  {
    _score = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Score");
    _wave = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Wave");
    _rank = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "RankLabel");
    _resultsLabel = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "ResultsLabel");
    _menuBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "MainMenu");
    _retryBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "Retry");
    _menuBtn.onClick.AddListener(() => BackToMenu());
    _retryBtn.onClick.AddListener(() => RetryPressed());
    
    _wb = GetComponent<WindowBase>();
  }

  public void ShowResults(int score, UInt32 Wave, string rank , CallbackDelegate retryCallBack, string ResultLabel = "Results")
  {
    // Invariant n0 formatting: a score of 1234567 shows as "1,234,567".
    _score.text = score.ToString("n0", CultureInfo.InvariantCulture);
    _rank.text = rank;
    _wave.text = Wave.ToString();
    _resultsLabel.text = ResultLabel;
    // A null callback is allowed; RetryPressed then only closes the window.
    _retry = retryCallBack;
    _wb.Open();
  }

  public void RetryPressed()
  {
    if(_retry != null)
      _retry();
    _wb.Close();
  }

  public void BackToMenu()
  {
    LoadingScreen.ChangeScene("NavigationScene");
    _wb.Close();
  }

}
