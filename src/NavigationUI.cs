/*
 * Drives the main menu. Start begins menu music and builds the map, purchase, leaderboard and
 * connecting windows from Resources. It then wires the menu buttons and either asks a new player
 * for a nickname or opens the map after a one-second delay. ChangeState switches screens: it
 * records the previous state, moves the camera, and shows or hides the matching window. The shared
 * Locked flag, set by LockAll, blocks state changes, settings and ads while the nickname prompt is
 * pending. Blob totals arrive both through game-manager events and a half-second poll, and
 * rewarded-ad charges live in saved player properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using BranoRix.Utilities;
using RalraRix.Data;
using UnityEngine.UI;
using Backend;

///-----------------------------------------------------------------------------------------------------
///NavigationUI -- basic main menu navigation 
///-----------------------------------------------------------------------------------------------------
public class NavigationUI : MonoBehaviour, IObserver<GameEventArgs>
{
  private enum NavigationState
  {
    Character = 0,
    Play = 1,
    LeaderBoard = 2,
   
  }


  /// <summary>
  /// When true, ChangeState, OpenSettings and AddButtonPress return without acting.
  /// </summary>
  public bool Locked { get; set; }

  //public
  public CameraTransition CTrans
  {
    // Looked up on the main camera on first use and cached; Unity's bool test on a destroyed
    // component makes it look up again.
    get
    {
      if (!_cTrans)
        _cTrans = Camera.main.GetComponent<CameraTransition>();
      return _cTrans;
    }
  }
  public RalraRix.UI.WindowBase ConnectingFadeout
  {
    get
    {
      return _connectingFadeout;
    }
  }

  ///references
  private Text EnergyCount;
  private Text BlobCount;
  private Slider EnergySlider;
  public AudioClip MenuMusic;

  /// <summary>
  /// Found in Start and may stay null, so every use checks it first.
  /// </summary>
  public Backend.DataTransfer db;

  ///protected variables
  private UnbiasedTime uTime;
  /// <summary>
  /// Faded to half alpha while no ad charges remain; this only changes the look, and AddButtonPress
  /// does the real check.
  /// </summary>
  private CanvasGroup AdButtonCG;
  private CameraTransition _cTrans;
  private RalraRix.UI.WindowBase _mapWindow;
  private RalraRix.UI.WindowBase _purchaseWindow;
  private RalraRix.UI.WindowBase _slidingMenu;
  private RalraRix.UI.WindowBase _connectingFadeout; 
  private GameObject CharSelector;
  /// <summary>
  /// Starts at Play, so pressing Play before any other screen does nothing; previous lets the
  /// leaderboard return to the screen before it.
  /// </summary>
  private NavigationState current = NavigationState.Play;
  private UIManager _uigeneric;
  private RalraRix.UI.WindowBase _LeaderBoard;
  private NavigationState previous;
  float t = 0;
  private int AddCount;

#region MonoFunctions  
  
  private void Awake()
  {
    uTime = FindObjectOfType<UnbiasedTime>();
    _uigeneric = SlimeTools.UI;
    var serverChars = SlimeTools.DataTool["Characters"];
  }


  /// <summary>
  /// Order matters: the windows must exist before CheckNewGame runs, because the nickname path
  /// locks them and OpenMenu opens them.
  /// </summary>
  private void Start()
  {
    //begin music.
    if (null != MenuMusic)
    {
      var mfh = GameObject.FindObjectOfType<MusicVolumeHook>();
      if (null == mfh)
      {
        var pre = Resources.Load("SoundManager/MusicPlayer");
        GameObject go = Instantiate(pre) as GameObject;
        if (null != go)
        {
          mfh = go.GetComponent<MusicVolumeHook>();
          if (mfh)
            mfh.PlayClip(MenuMusic);
        }
      }
      else
      {
        mfh.PlayClip(MenuMusic);
      }
    }
    db = FindObjectOfType<DataTransfer>();
    if (db == null)
    {
      Logger.LogWarning(Logger.Channel.Bratenor, "<color=cyan>No Data Transfer object found</color>");
    }
    //find some info
    EnergyCount = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "StaminaAmount");
    EnergySlider = FindUtilities.SearchHierarchyForComponent<Slider>(this.transform, "StaminaSlider");
    BlobCount = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "BlobAmount");

    // Created hidden under the first child without keeping world position; ChangeState shows it
    // once the camera reaches target 1.
    var characterSelectorObj = (GameObject)Resources.Load("UI/CharacterSelector");
    if (characterSelectorObj)
    {
      CharSelector = Instantiate(characterSelectorObj);
      CharSelector.SetActive(false);
      CharSelector.transform.SetParent(this.transform.GetChild(0), false);
    }

    _mapWindow = InstantiateWindow("MapWindow");
    _purchaseWindow = InstantiateWindow("BuyMoreBlobsPopUp");
    _slidingMenu = FindUtilities.SearchHierarchyForComponent<RalraRix.UI.WindowBase>(this.transform, "SlidingMenu");

    _LeaderBoard = InstantiateWindow("LeaderBoardWindow");
    // Closing the leaderboard while it is the current screen returns to the screen shown before
    // it, unless Locked makes ChangeState ignore the call.
    _LeaderBoard.OpenCloseEvent = val => { if (!val && current == NavigationState.LeaderBoard) ChangeState(previous); };
    
    SlimeTools.GM.Attach(this);
    UpdateBlobCount(SlimeTools.GM.Blobsies);

    var playBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "PlayButton");
    playBtn.onClick.AddListener(() => LevelSelection());

    var settingsBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "SettingsButton");
    settingsBtn.onClick.AddListener(() => OpenSettings());

    var CharBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "CharacterButton");
    CharBtn.onClick.AddListener(()=> ChangeState(NavigationState.Character));

	  Button addButton = FindUtilities.SearchHierarchyForComponent<Button>( this.transform, "AdButton" );
    AdButtonCG = addButton.GetComponent<CanvasGroup>();
    
    addButton.onClick.AddListener( () => AddButtonPress() );
    
    var LeadBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "LeaderBoardButton");
    LeadBtn.onClick.AddListener( () => ChangeState( NavigationState.LeaderBoard));

    var PurBtn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "PurchaseButton");
    PurBtn.onClick.AddListener(() => _purchaseWindow.Toggle());

    _connectingFadeout = InstantiateWindow("ConnectingPanel");
    
    CheckNewGame();
  }

   #endregion
  


  /// <summary>
  /// Check if New game.. if so we prompt for user name..
  /// Then we display current map screen.
  /// </summary>
  private void CheckNewGame()
  {
    if (SlimeTools.PlayerData.Properties.ContainsKey("PlayerName"))
    {
      var player_name = SlimeTools.PlayerData.Properties.GetProperty<string>("PlayerName");
      if (player_name == null || player_name == string.Empty)
      {
		    CreateNewPlayer ();
      }
      else
      {
        // When the backend reports a PlayerId of "-1", a backend player is created with the saved
        // name before the menu opens.
        if(db != null && db.PlayerId() == "-1")
          db.CreatePlayer(player_name);
        StartCoroutine(OpenMenu());
      }
    }
	   else
	   {
		    CreateNewPlayer();
	   }
  }

  private void CreateNewPlayer()
  {
    LockAll(true);
		var iw = SlimeTools.UI.GetWindow<InputWindow> ("InputWindow");
		iw.ShowDialog ("Give yourself a nickname!", string.Empty, (value) =>
		{
			var val = iw.InputText;
			// Spaces are stripped only for the length test, so at least three non-space characters
			// are needed: "a b" becomes "ab" and is rejected, while " Bob " becomes "Bob" and
			// passes. The stored name keeps the raw input.
			val = val.Replace (" ", string.Empty);
			if(val.Length>2 && val !=string.Empty)
			{
				SlimeTools.PlayerData.Properties["PlayerName"].Value = iw.InputText;
        if(db != null)
          db.CreatePlayer(iw.InputText);
				SlimeTools.PlayerData.Save();
				StartCoroutine(OpenMenu());
        LockAll(false);
        iw.window.LockWindow = false;
      }
			else
			{
			  // A rejected name is tinted red and the dialog window is locked, and the menus stay
			  // locked from the earlier LockAll(true).
			  iw.InputColor(Color.red);
			  iw.window.LockWindow = true;
			}
		}, false);
  }
  
  ///<sumary>
  ///lock all windows
  ///</summary>
  private void LockAll(bool value)
  {
    // Only the map, purchase and leaderboard windows are locked; the sliding menu and connecting
    // panel are untouched. The windows created in Start must already exist.
    Locked = value;
    _mapWindow.LockWindow = value;
    _purchaseWindow.LockWindow = value;
    _LeaderBoard.LockWindow = value;
  }

  private IEnumerator OpenMenu()
  {
    yield return new WaitForSeconds(1);

    _mapWindow.Open();
    _slidingMenu.Open();
    CanWatchAdds();
  }



  public RalraRix.UI.WindowBase InstantiateWindow(string windowName)
  {
    // A missing prefab logs an error and returns null; a prefab without a WindowBase also gives
    // null.
    var wObj = (GameObject)Resources.Load("UI/"+windowName);
    if(wObj)
      wObj = Instantiate(wObj);
    if(wObj == null)
    {
      Logger.LogError(Logger.Channel.Bratenor,"Window '" + windowName + "' could not be instantiated");
      return null;
    }

    // Parented with worldPositionStays false, so the window keeps its prefab's local layout inside
    // that child.
    wObj.transform.SetParent(this.transform.GetChild(0) , false);
    var wb = wObj.GetComponent<RalraRix.UI.WindowBase>();

    return wb;
  }

  private void OnDestroy()
  {
    if(SlimeTools.GM != null)
      SlimeTools.GM.Detach(this);
  }

  public void UpdateBlobCount(int count)
  {
    // Invariant n0 adds thousands separators and no decimals: 12345 shows as "12,345".
    BlobCount.text = count.ToString("n0", CultureInfo.InvariantCulture);
  }

  public void HandleEvent(object sender, GameEventArgs e)
  {
    switch(e.eventType)
    {
      case GameEvents.BLOBCOUNT_UPDATE:
        UpdateBlobCount(SlimeTools.GM.Blobsies);
        if(db != null)
        {
          db.LogEvent("BLOBCOUNT UPDATED TO "+SlimeTools.GM.Blobsies);
        }
        break;
    }

  }

  public void OpenSettings()
  {
    if (Locked)
      return;
    // The full settings window is preferred, and the minimal one is toggled only when the full one
    // is not registered; with neither, nothing happens.
    if (SlimeTools.UI.WindowDic.ContainsKey("SettingsWindow"))
      SlimeTools.UI.ToggleWindow("SettingsWindow");
    else if(SlimeTools.UI.WindowDic.ContainsKey("SettingsWindowMinimal"))
      SlimeTools.UI.ToggleWindow("SettingsWindowMinimal");
  }

  public void LevelSelection()
  {

    ChangeState(NavigationState.Play);
  }

  private void ChangeState(NavigationState state)
  {
    if (Locked)
      return;
    if (current == state)
      return;
    previous = current;
    current = state;
    // Ad charges are re-evaluated on every real screen change, so an expired two-hour window
    // refills while navigating.
    CanWatchAdds();
    switch(state)
    {
      case NavigationState.Play:
        // Play and Character move the camera to targets 0 and 1, and their view appears only when
        // transitionDone fires. For example, from Play, Character sets previous to Play, closes
        // the map and shows the selector on arrival. LeaderBoard leaves the camera where it was.
        CTrans.SetTarget(0);
        CTrans.transitionDone = () => _mapWindow.Open();
        CharSelector.SetActive(false);
        _LeaderBoard.Close();
        break;
      case NavigationState.Character:

        CTrans.SetTarget(1);
        CTrans.transitionDone = () => CharSelector.SetActive(true);
        _mapWindow.Close();
        _LeaderBoard.Close();
        break;
      case NavigationState.LeaderBoard:
        _mapWindow.Close();
        CharSelector.SetActive(false);
        _LeaderBoard.Open();
        break;
    }
  }

  public void Update()
  {
    // Polls the blob total about every half second in addition to the event path; the time past
    // 0.5 is dropped when t resets.
    t+= Time.deltaTime;
    if(t > 0.5f)
    {
      t = 0.0f;
      UpdateBlobCount(SlimeTools.GM.Blobsies);
    }

    //handle back button
    if(Input.GetKeyDown(KeyCode.Escape))
    {
      // Escape, which Unity also reports for the Android back button, asks first, and only a true
      // answer quits.
      var window = SlimeTools.UI.GetWindow<ConfirmDialog>("ConfirmDialog");
      if(window)
      {
        window.ShowDialog("Close application?",string.Empty,(value) =>
        {
          if(value)
            Application.Quit();
        });
		  }
	  }	
  }

  /// <summary>
  /// Resets the ad count to 3 when there is no timestamp or more than 2 hours have passed since the
  /// last rewarded ad; otherwise it loads the saved count. The ad button is dimmed while no charges remain.
  /// </summary>
  private void CanWatchAdds()
  {
    // Example with a stamp at 10:00: at 12:30 the 2.5-hour gap refills to 3 and saves, while at
    // 11:00 the saved Ad_Count is loaded. The stamp is rewritten only when an ad pays out, so
    // every call after two hours refills again.
    PropertyMap properties = SlimeTools.PlayerData.Properties;
    if( properties.ContainsKey( "Ad_TimeStamp" ) )
    {
      DateTime stamp = properties.GetProperty<DateTime>( "Ad_TimeStamp" );
      Logger.Log(Logger.Channel.Bratenor,"<color=green>Timestamp found! "+stamp+"</color>");
      DateTime date = uTime.Now();
      double hours = ( date - stamp ).TotalHours;
      if( hours > 2 )
      {
        Logger.Log(Logger.Channel.Bratenor,"<color=green>3 hours passed: Ads +3</color>");
        AddCount = 3;
        properties[ "Ad_Count" ].Value = AddCount;
        SlimeTools.PlayerData.Save();
      }
      else
      {
        AddCount = properties.GetProperty<int>( "Ad_Count" );
        Logger.Log(Logger.Channel.Bratenor,"<color=green>Ad count"+AddCount+"</color>");
      }
    }
    else
    {
      Logger.Log(Logger.Channel.Bratenor,"<color=green>Timestamp not found</color>");
      AddCount = 3;
      properties[ "Ad_Count" ].Value = AddCount;
      SlimeTools.PlayerData.Save();
    }
    AdButtonCG.alpha = AddCount < 1 ? 0.5f : 1f;
  }

  public void AddButtonPress()
  {
    if(Locked)
    {
      Logger.Log(Logger.Channel.Bratenor,"locked");
      return;
    }
    else if( AddCount < 1 )
    {
      NoticeDialog dialog = SlimeTools.UI.GetWindow<NoticeDialog>( "NoticeDialog" );
      dialog.ShowDialog( "Notice", "No Adds remaining, check back later.", null );
    }
    else 
    {
      ShowAdvertisement();
    }
  }

  //used by rewarded advertisement function
  [ContextMenu( "TestAdds" )]
  public void ShowAdvertisement()
  {
    // Also runnable from the inspector context menu, which skips the lock and charge checks in
    // AddButtonPress. Only a Finished result pays out.
    bool resultBool = false;
    if( UnityEngine.Advertisements.Advertisement.IsReady( "rewardedVideoZone" ) )
    {
      var options = new UnityEngine.Advertisements.ShowOptions {
        pause= true,
        resultCallback = result => {
          switch( result )
          {
          case UnityEngine.Advertisements.ShowResult.Finished:
            resultBool = true;
            break;
          case UnityEngine.Advertisements.ShowResult.Failed:
            resultBool = false;
            break;
          case UnityEngine.Advertisements.ShowResult.Skipped:
            resultBool = false;
            break;
          }
          if( resultBool )
          {
            //give reward
            var popup = SlimeTools.UI.GetWindow<RewardPopUp>( "RewardPopUp" );
            // Each finished ad grants 25 blobsies, uses one charge and stamps the time, which
            // restarts the two-hour window. Going from one charge to 0 dims the button.
            int awardval = 25;
            popup.ShowRewardPopUp( awardval + " Blobsies!","ClearBlob" );
            SlimeTools.GM.AddBlobsies( awardval );
            if(db != null)
              db.LogEvent("VIDEO AD WATCH AWARD");
               AddCount--; 
            Logger.Log(Logger.Channel.Bratenor,"USED AD REMAINING:"+AddCount);
            var properties = SlimeTools.PlayerData.Properties;
            properties[ "Ad_Count" ].Value = AddCount;
            properties[ "Ad_TimeStamp" ].Value = uTime.Now();
            if( AddCount < 1 )
            {
              AdButtonCG.alpha = 0.5f;
            }
            SlimeTools.PlayerData.Save();
          }
        }
      };
      UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", options );
    }
    else
    {
      // When the rewarded zone is not ready, the player sees the same notice as for having no
      // charges.
      NoticeDialog dialog = SlimeTools.UI.GetWindow<NoticeDialog>( "NoticeDialog" );
      dialog.ShowDialog( "Notice", "No Adds remaining, check back later.", null );
      Logger.Log(Logger.Channel.Bratenor,"Adverticement is not ready");
    }
    
  }


#region DEBUG

  [ContextMenu("DEBUG_UNLOCK_ALL")]
  public void UNLOCK_ALL()
  {
    // Marks each character ID as unlocked only where the unlock table has no entry yet; existing
    // entries, false ones included, keep their value.
    var charData = SlimeTools.DataTool["Characters"];
    foreach(var kvp in charData.Data)
    {
      var prop = kvp.Value.GetProperty<string>("ID");
      if(!SlimeTools.GM.Unlocks.fields.ContainsKey(prop))
      {
        SlimeTools.GM.Unlocks[prop] = true;
      }
    }

    SlimeTools.PlayerData.Save();
  }

#endregion
}
