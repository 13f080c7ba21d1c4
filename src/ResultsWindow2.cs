/*
 * Shows round results with a counting animation. ShowResults stores the values, resets the labels,
 * opens the window and starts AnimateResults. The animation reveals score, wave, rank and blobs in
 * that order, with short pauses and scale pulses. Pressing the up arrow sets skip, which cuts the
 * remaining steps short, and the final values are then written directly. Retry runs the stored
 * callback and Main Menu loads the navigation scene, and both close the window.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;
using RalraRix.UI;
using Backend;
using System.Globalization;
using System.Collections;
using System;

///----------------------
///This is final version of results window.
///-----------------------
public class ResultsWindow2 : MonoBehaviour
{
  public delegate void CallbackDelegate();
  //private
  Text _scoreText;
  Text _waveText;
  Text _rankText;
  Text _resultsText;
  Text _blobsText;
  Image _blobImage;
  WindowBase _wb;
  Button _menuBtn;
  Button _retryBtn;
  CallbackDelegate _retry;
  int _score;
  int _wave;
  int _blobs;
  string _rank;
  bool skip = false;

  private void Awake()
  {
    _scoreText = BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "ScoreText");
    _waveText = BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "WaveText");
    _rankText = BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "RankText");
    _blobsText = BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "BlobText");
    _blobImage = BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<Image>(this.transform, "ClearBlob");
    _resultsText = BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Header");
    _wb = GetComponent<WindowBase>();
    _menuBtn = BranoRix.Utilities.FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "MainMenu");
    _retryBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "Retry");
    _menuBtn.onClick.AddListener(() => BackToMenu());
    _retryBtn.onClick.AddListener(() => RetryPressed());
  }

  public void ShowResults(int score, int blobs ,UInt32 wave, string rank , CallbackDelegate retryCallBack, string ResultLabel = "Results")
  {
    _score = score;
    _wave = (int)wave;
    _rank = rank;
    _blobs = blobs;
    _retry = retryCallBack;
    // Cleared on each call so a skip from an earlier display does not carry over.
    skip = false;
    _resultsText.text = ResultLabel;
    _scoreText.text = "0";
    _waveText.text = "0";
    _rankText.text = string.Empty;
    _blobsText.text = "0";
    _wb.Open();
    StartCoroutine(AnimateResults());
  }

  public void Update()
  {
    if( Input.GetKeyDown( KeyCode.UpArrow ) )
      skip = true;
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

  IEnumerator AnimateResults()
  {
    float t = 0f;
    // A pause of 50 steps; each wait lasts at least a frame, so the real pause can be longer than
    // half a second.
    while( t < 0.5f )
    {
    	t+= 0.01f;
      yield return new WaitForSeconds( 0.01f );
      if( skip )
        break;
    }
    int animval = 0;
    // Score rises in about 50 steps: for 1234 the step is 24, giving 24, 48 ... 1224, then 1248
    // clamped to 1234. A score below 50 counts by 1.
    int acc = Mathf.Max( 1, _score / 50 );
    // Each counter is pulsed to 1.5x scale while it counts and scaled back afterwards.
    iTween.ScaleTo( _scoreText.gameObject, Vector3.one * 1.5f, 0.5f );
    while( animval != _score )
    {
      animval += acc;
      if( animval > _score )
        animval = _score;
      _scoreText.text = animval.ToString("n0",CultureInfo.InvariantCulture);
      // After a skip each later loop still runs one pass before breaking, so labels may hold
      // partial values until the final block.
      if( skip )
        break;
      yield return new WaitForSeconds( 0.005f );
    }
    iTween.ScaleTo( _scoreText.gameObject, Vector3.one, 0.5f );

    t = 0f;
    while( t < 0.5f )
    {
    	t+= 0.01f;
      yield return new WaitForSeconds( 0.01f );
      if( skip )
        break;
    }
    animval = 0;
    iTween.ScaleTo( _waveText.gameObject, Vector3.one * 1.5f, 0.5f );
    // Wave and blobs count by one every 0.05 seconds, so a wave of 12 takes about 0.6 seconds; a
    // value of zero skips its loop.
    while( animval != _wave )
    {
      animval++;
      _waveText.text = animval.ToString( "n0", CultureInfo.InvariantCulture );
      if( skip )
        break;
      yield return new WaitForSeconds( 0.05f );
    }
    iTween.ScaleTo( _waveText.gameObject, Vector3.one, 0.5f );

    t = 0f;
    while( t < 0.5f )
    {
    	t+= 0.01f;
      yield return new WaitForSeconds( 0.01f );
      if( skip )
        break;
    }
    string txt = string.Empty;
    // Typed one character per 0.1 seconds; i runs up to the full length, so "AB" shows "", "A",
    // then "AB".
    for( int i=0;i<_rank.Length+1;i++)
    {
      txt = _rank.Substring( 0, i );
      _rankText.text = txt;
      if( skip )
        break;
      yield return new WaitForSeconds( 0.1f );
    }

    animval = 0;
    // The blob pulse scales the icon rather than the number.
    iTween.ScaleTo( _blobImage.gameObject, Vector3.one * 1.5f, 0.5f );
    while( animval != _blobs )
    {
      animval++;
      _blobsText.text = animval.ToString( "n0", CultureInfo.InvariantCulture );
      if( skip )
        break;
      yield return new WaitForSeconds( 0.05f );
    }
    iTween.ScaleTo( _blobImage.gameObject, Vector3.one, 0.5f );
    // After a skip, the score, wave, rank and blob labels are set to their final values.
    if( skip )
    {
      _scoreText.text = _score.ToString( "n0", CultureInfo.InvariantCulture );
      _waveText.text = _wave.ToString( "n0", CultureInfo.InvariantCulture );
      _rankText.text = _rank;
      _blobsText.text = _blobs.ToString( "n0", CultureInfo.InvariantCulture );
    }
  }

}
