/*
 * Runs one wave-based survival session. Start spawns the selected character, points the camera at
 * it, loads the upgrade prefabs, and then either shows the first tutorial or starts the session
 * directly. Once ready, Update spawns the next queued wave whenever SpawnedMonstersOnWave is
 * empty. It also raises the rank, grants rank-up score and sometimes drops an upgrade. Waves come
 * from a seeded WaveGenerator in batches of ten and are consumed from the front of generations.
 * Score gains pile up in ScoreEvents, and ResetSession clears the scene and reseeds. UsedPositions
 * keeps the spawn points within one wave apart.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Backend;
using RalraRix.Data;
using RalraRix.UI;
using BranoRix.Utilities;
using PathologicalGames;

public class GameSession : MonoBehaviour, IObserver<PlayerEventArgs>, ISubject<GameEventArgs>
{
    #region Public Static Variables
	
    /// <summary>
    /// Assigned in Awake to the most recently awakened GameSession, and nothing here clears it.
    /// </summary>
    public static GameSession Current { get; private set; }

    #endregion
	
    #region Public Variables
	
    /// <summary>
    /// Raised only by GainScore and zeroed by ResetSession.
    /// </summary>
    public int Score { get; private set; }

    /// <summary>
    /// Incremented once per EnemyKilled call and zeroed by ResetSession.
    /// </summary>
    public int Kills { get; private set; }

    public PlayerBehavior Player
    {
        get { return _player; }
    }

    public GameScreenUI UI
    {
        get { return _ui; }
    }
    /// <summary>
    /// This is the wave currently in play. It stays 0 until Update spawns the first wave.
    /// </summary>
    public uint SessionLevel
    {
        get{ return CurrentGeneration;}
    }
    #endregion
	
    #region Private Variables
    /// <summary>
    /// Seeded in InitializeWaves before any wave is generated from it.
    /// </summary>
    private WaveGenerator waveGenerator = new WaveGenerator();

	/// <summary>
	/// Queue of pending waves, where each inner list holds one wave's enemy entries. Update removes
	/// index 0 per wave and tops the queue up by ten when four or fewer remain.
	/// </summary>
	private List<List<WaveData>> generations = new List<List<WaveData>>();

	/// <summary>
	/// InitializeWaves resets this to 0, and Update increments it before spawning, so the first
	/// spawned wave is 1.
	/// </summary>
	protected uint CurrentGeneration = 0;

	/// <summary>
	/// This is the index passed to GenerateWave for the next batch. The first batch uses 0 to 9 and
	/// leaves it at 10.
	/// </summary>
	protected uint LastGeneratedGeneration = 0;

	/// <summary>
	/// Holds every ScoreObject passed to GainScore, in arrival order.
	/// </summary>
	public List<ScoreObject> ScoreEvents = new List<ScoreObject>();

	private PlayerBehavior _player;
    private GameScreenUI _ui;

    private bool end;
    private int durr;

    #endregion
    #region Wave Variables
    private float timer = -1f;
    private float SpawnFreq = 2f;
    /// <summary>
    /// Enemies alive in the current wave. It is filled only through EnemySpawned, and Update treats
    /// an empty list as a cleared wave.
    /// </summary>
    private List<EnemyBehavior> SpawnedMonstersOnWave = new List<EnemyBehavior>();
    /// <summary>
    /// Increased by 10 to 19 each time an upgrade drops.
    /// </summary>
    private int Bonus = 5;
    #endregion

    #region PrefabBanks
    /// <summary>
    /// Filled in Start from Resources/Upgrades. Every asset there must be a GameObject or the cast
    /// in Start throws.
    /// </summary>
    GameObject[] UpgradePrefabs;
    #endregion
	
    #region Public Methods

    /// <summary>
    /// Wave thresholds for each rank. GenerationValue picks the highest index whose value is
    /// strictly below the wave number.
    /// </summary>
    private readonly int[] SessionValues = { 0, 2, 5, 10, 15, 18, 20, 23, 26, 28, 30 };

    /// <summary>
    /// Blobs granted on reaching the rank of the same index. All three rank arrays have eleven
    /// entries, so any index from GenerationValue (0 to 10) is valid in each.
    /// </summary>
    private readonly int[] SessionRewards = { 0, 1, 2, 3, 5, 7, 10, 12, 15, 20, 30 };

	private readonly string[] RankNames = { "Baby Steps", "Try Harder", "Casual", "Great", "Valiant", "Professional", "Outstanding!", "Crazy!", "Flash", "World Class!", "God Blob!" };
	
    /// <summary>
    /// Fetched from the same GameObject in Start. Update, EnemyKilled and ResetSession call it
    /// directly, so the component must be present.
    /// </summary>
    public DataTransfer DBConn;

    public System.Random dice;
    #endregion
    #region Monobehavior Events
    /// <summary>
    /// Found in Start. GainScore shows no popup when it is null.
    /// </summary>
    private ScorePopUp scorepop;

    /// <summary>
    /// Unity runs scene Awake calls before any Start, so Current is set before other objects' Start
    /// methods run.
    /// </summary>
    public void Awake()
    {
        Current = this;
    }
	
    /// <summary>
    /// Shared index into SessionValues, SessionRewards and RankNames. StartSession and ResetSession
    /// reset it to 0.
    /// </summary>
    public int RankIndex{ get; private set; }		
	
	/// <summary>
	/// Update does nothing while this is false, so no wave spawns during the tutorial.
	/// </summary>
	bool _ready = false;
    public void Start()
    {
        // Must be found before SpawnPlayer, which calls _ui.SetWeaponButton.
        _ui = FindObjectOfType<GameScreenUI>();
        DBConn = GetComponent<DataTransfer>();

        PlayerBehavior player = SpawnPlayer();
		SetCamera(player.transform);

        dice = new System.Random();

        UnityEngine.Object[] runtimeupgrades = Resources.LoadAll("Upgrades");
        UpgradePrefabs = new GameObject[runtimeupgrades.Length];
        for (int i = 0; i < runtimeupgrades.Length; i++)
        {
            UpgradePrefabs[i] = (GameObject)runtimeupgrades[i];
        }

        scorepop = FindObjectOfType<ScorePopUp>();
        
        // Only the presence of the key is checked, not its value.
        if (!SlimeTools.GM.TutorialFlags.fields.ContainsKey("Tutorial_1"))
        {
            //show tutorial
            StartCoroutine(ShowTutorial());
        }
        else
        {
            StartSession();
        }
        
        Logger.Log(Logger.Channel.Bratenor, "SESSIONVALUES LENGTH " + SessionValues.Length + "session rewards Length: " + SessionRewards.Length + "Ranknames lenght: " + RankNames.Length );
    }

    /// <summary>
    /// Waits one real-time second, scaled by Time.timeScale, before showing the tutorial. Every
    /// branch below ends in StartSession, so the session starts whether or not the popup can be
    /// shown.
    /// </summary>
    private IEnumerator ShowTutorial()
    {
        yield return new WaitForSeconds (1.0f);
        GameObject tutorialPrefab = (GameObject)Resources.Load("Tutorial/Tutorial_1");
        GameObject tut = Instantiate(tutorialPrefab);

        if (tut != null)
        {
            WindowBase tutorialWB = FindUtilities.SearchHierarchyForComponent<WindowBase>(tut.transform, "TutorialPopUp");
            if (tutorialWB != null)
            {
                tutorialWB.Open();
                // Only the close event (false) acts. The flag is saved before StartSession, so the
                // tutorial is skipped on later runs.
                tutorialWB.OpenCloseEvent = delegate(bool val) {
                    if (!val)
                    {
                        Destroy(tut);
                        SlimeTools.GM.TutorialFlags["Tutorial_1"] = true;
                        SlimeTools.PlayerData.Save();
                        StartSession();
                    }
                };
            }
            else
            {
                Destroy(tut);
                StartSession();
            }
        }
        else
        {
            StartSession();
        }
        yield break;
    }
	
    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the seed falls in 0 to
    /// int.MaxValue minus 1.
    /// </summary>
    public void StartSession(){
	
		RankIndex = 0;
		
		InitializeWaves(UnityEngine.Random.Range(0, int.MaxValue));
		
		_ready = true;

    }
	
	/// <summary>
	/// Appends waves 0 to 9 to generations without clearing it, so callers that reuse the session
	/// must clear generations first, as ResetSession does.
	/// </summary>
	protected void InitializeWaves(int seed){
		
		waveGenerator.SeedMersenneTwister(seed);
		
		CurrentGeneration = 0;
		uint GenerateUpto = 10;

		for (uint i = 0; i < GenerateUpto; i++)
		{
			List<WaveData> wave = waveGenerator.GenerateWave(i);
			generations.Add(wave);
		}

		LastGeneratedGeneration = GenerateUpto;
		
	}

    /// <summary>
    /// Falls back to the "Blobsy" data entry when the selected ID is missing. Separately, it falls
    /// back to the DefaultBlobsy prefab when the EditorID asset is missing.
    /// </summary>
    public PlayerBehavior SpawnPlayer()
    {
        PropertyDataSet data = SlimeTools.DataTool["Characters"];
        PropertyMap selectedmap;

        if (data.Data.ContainsKey(SlimeTools.GM.SelectedCharacter))
        {
            selectedmap = data.Data[SlimeTools.GM.SelectedCharacter];
        }
        else
        {
            Logger.LogWarning(Logger.Channel.Bratenor, "<color=red>No Character of ID: " + SlimeTools.GM.SelectedCharacter + " found</color>");
            selectedmap = data.Data["Blobsy"];
        }

        //load the correct character
        string EditorID = selectedmap.GetProperty<string>("EditorID");
        GameObject prefab = (GameObject)Resources.Load("Characters/" + EditorID);

        if (prefab == null)
        {
            Logger.LogWarning(Logger.Channel.Bratenor, "<color=red>Could not load character: " + EditorID + "</color>");
            prefab = (GameObject)Resources.Load("Characters/DefaultBlobsy");
        }

        GameObject playerGO = Instantiate(prefab);
        _player = playerGO.GetComponent<PlayerBehavior>();
        // The character data comes from selectedmap even when the prefab fell back to
        // DefaultBlobsy.
        _player.SetCharacter(selectedmap);

        //Load Boost
        
        string sName = selectedmap.GetProperty<string>("SpecialWeapon");
        //load the button
        _ui.SetWeaponButton(sName);

        return _player;
    }


    #endregion
	public void Update()
	{
		//generation checks + enemy spawns
		if (!_ready) {
			return;
		}
		
		// Creates the backend player from the saved PlayerName once, when no player ID exists and
		// no transfer is running.
		if (!DBConn.PlayerIdIsSet() && !DBConn.IsTransferInProgress())
		{
			string name = (string)SlimeTools.PlayerData.Properties["PlayerName"].Value;
			if (DBConn != null && name != null)
			{
				DBConn.GamePlayInProgress = true;
				DBConn.CreatePlayer(name);
			}
		}

        // The list starts empty, so the first ready frame spawns wave 1 at once. If no enemy of a
        // wave ever registers, another wave follows on the next frame.
        if (SpawnedMonstersOnWave.Count == 0)
		{
			if (DBConn.GamePlayInProgress) {
				DBConn.LogEvent("WAVE "+CurrentGeneration+" CLEARED");
			}
				
			// Stops advancing rather than letting the uint increment wrap to 0.
			if (CurrentGeneration == uint.MaxValue) return; //Due to protype nature
			
			// END OF WAVE STUFF
			CurrentGeneration += 1;
			
			int newrankindex = GenerationValue((int)CurrentGeneration);
			
			// For example, reaching wave 6 moves the rank from 1 to 2, which adds a ScoreObject of
			// 200 score and 2 blobs. Its text is empty, so no popup appears.
			if (RankIndex != newrankindex) {
				RankIndex = newrankindex;
				
				GainScore(new ScoreObject(RankIndex * 100, SessionRewards[RankIndex], ScoreFrom.RankUp));
			}

			// Update UI on Wave Change
			_ui.SetWaveNumber(CurrentGeneration, false);

            // Generate more waves
            if(generations.Count <= 4)
            {
                uint GenerateUpto = 10;

                for (uint i = 0; i < GenerateUpto; i++)
                {
                    List<WaveData> wave = waveGenerator.GenerateWave(LastGeneratedGeneration + i);
                    generations.Add(wave);
                }

                LastGeneratedGeneration += GenerateUpto;
            }

			// Set flag of boss or not
            bool isBoss = false;

            // generate wave
            List<WaveData> currentgeneration = generations[0];
            generations.RemoveAt(0);

            // Fresh for each wave, so positions only conflict with other enemies of the same wave.
            UsedPositions enemies = new UsedPositions();
			
			// spawn wave
			for (int i = 0; i < currentgeneration.Count; i++){
                WaveData wavedata = currentgeneration[i];

                float tmpDist = wavedata.Distance;

                Debug.Log("=====================DISTANCE: " + tmpDist);

                // On a clash, the search probes the same angle outward from 16 in steps of 2 until
                // it finds a free slot. For example, with marks at 16 and 18 near that angle, 16
                // and 18 are taken and 20 is free. The search starts at 16 whatever the original
                // distance was.
                if (enemies.hasPosition(wavedata.SpawnAngle, tmpDist))
                {
                    bool triedAll = false;
                    

                    float testDistance = 16;

                    while (!triedAll)
                    {
                        if (!enemies.hasPosition(wavedata.SpawnAngle, testDistance))
                            triedAll = true;
                        else
                            testDistance += 2;
                    }

                    tmpDist = testDistance;
                }

                // The slot is marked even if the spawn below fails.
                enemies.markPosition(wavedata.SpawnAngle, tmpDist);

                PropertyMap map = new PropertyMap();
                map = SlimeTools.DataTool["EnemyData", wavedata.EnemyID];
				
				// The angle is in degrees on the XZ plane: 0 points along +X and 90 along +Z. For
				// example, 90 degrees at distance 20 gives roughly (0, 0, 20).
				Vector3 position = new Vector3(Mathf.Cos(wavedata.SpawnAngle*Mathf.Deg2Rad), 0, Mathf.Sin(wavedata.SpawnAngle*Mathf.Deg2Rad))*tmpDist;
				
				EnemyBehavior Eb = SlimeTools.IM.SpawnEnemy(map, position);
				
				if(null == Eb)
					continue;
				
                Eb.SetLevel(wavedata.Level);
			
    			// If spawned enemy is Arnold, notify him on the number of Lil'Arnolds it should spawn.
    			if (wavedata.EnemyID == "RedEnemy")
    			{
    				// The cast guards against a prefab with this ID that lacks a RedEnemy
    				// component.
    				RedEnemy arnoldBehavior = Eb as RedEnemy;
					
    				if (null != arnoldBehavior)
    				{
    					arnoldBehavior.ChildCount = wavedata.CustomInt;
    				}
    			}
				
                if(wavedata.isBoss)
                {
                    isBoss = true;
                }
            }

            // Spawn Upgrade?
            if (isBoss || UnityEngine.Random.Range(0, 3) == 0)
            {
                if (CurrentGeneration > 1)
                {
                    // Needs at least one upgrade prefab, since Range(0, 0) returns 0 and an empty
                    // array cannot be indexed.
                    int poweruphand = UnityEngine.Random.Range(0, UpgradePrefabs.Length);
            	    // A random horizontal direction, normalized, scaled to a radius of 2 to 10 and
            	    // then lifted to height 10.
            	    Vector3 upgradespawn = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f));
            	    upgradespawn.Normalize();
            	    upgradespawn *= UnityEngine.Random.Range(2.0f, 10.0f);
            	    upgradespawn.y = 10;
            	    GameObject upgrade = Instantiate(UpgradePrefabs[poweruphand], upgradespawn, Quaternion.identity);
                    Bonus += UnityEngine.Random.Range(10, 20);
                }
            }

		}
		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			ExitSessionPress();
		}
	}
	
	/// <summary>
	/// Scans from the top threshold down. Wave 1 gives 0, wave 3 gives 1, wave 6 gives 2 (6 &gt;
	/// 5), and any wave above 30 gives 10.
	/// </summary>
	private int GenerationValue(int generation){
		
		for (int i = SessionValues.Length-1; i >=0; i--) {
			if (generation > SessionValues[i])
				return i;
		}
		return 0;
	}
	/// <summary>
	/// Matches Score as long as ScoreEvents changes only through GainScore and ResetSession.
	/// </summary>
	public int CalculateScore()
	{
		int calculatedscore = 0;
		for (int i = 0; i < ScoreEvents.Count; i++) 
		{
			calculatedscore += ScoreEvents[i].Score;
		}
		return calculatedscore;
	}
	public int Calculateblobs()
	{
		int calculatedscore = 0;
		for (int i = 0; i < ScoreEvents.Count; i++) 
		{
			calculatedscore += ScoreEvents[i].Blobs;
		}
		return calculatedscore;
	}
	/// <summary>
	/// Sets Time.timeScale to 0 while the dialog is open, which also makes OnSceneTouchBehavior
	/// drop touches. Both answers restore the scale to 1. Camera iTween components are destroyed
	/// and not restored on cancel.
	/// </summary>
	public void ExitSessionPress(){
            
        ConfirmDialog popUp = SlimeTools.UI.GetWindow<ConfirmDialog>("ConfirmDialog");
        Time.timeScale = 0;

		iTween[] itweens = Camera.main.GetComponents<iTween>();
		for(int i = 0; i < itweens.Length; i++)
		{
			Destroy (itweens[i]);
		}

        popUp.ShowDialog("Exit", "Return to Menu?", delegate(bool val)
        {
            if (val)
            {
                LoadingScreen.ChangeScene("NavigationScene");
                Time.timeScale = 1;
            }
            else
            {
                Time.timeScale = 1;
            }
        });
	}
	#region Implementations of GameSession and GameplayBehavior
	
	/// <summary>
	/// Ignores null and duplicate enemies, so each enemy counts once toward the wave.
	/// </summary>
	public void EnemySpawned(EnemyBehavior enemy)
	{
		if (null == enemy) 
		{
            return;
		}
		
		if (SpawnedMonstersOnWave.Contains(enemy))
			return;
		
		SpawnedMonstersOnWave.Add(enemy);
	}
	
	/// <summary>
	/// When the last registered enemy is removed, the next Update spawns the following wave.
	/// </summary>
	public void EnemyDespawned (EnemyBehavior enemy)
	{
		if (null == enemy) 
		{
			return;
		}
		
		if (SpawnedMonstersOnWave.Contains(enemy))
			SpawnedMonstersOnWave.Remove(enemy);
	}
	
	#endregion
	/// <summary>
	/// Popup text is shown only when it is non-empty and a ScorePopUp was found.
	/// </summary>
	public void GainScore(ScoreObject obj)
	{
		Score += obj.Score;
        _ui.UpdateScore(Score, true);
		ScoreEvents.Add(obj);
		if (obj.ScoreText != null && obj.ScoreText != string.Empty && scorepop != null) {
			scorepop.Show(obj.ScoreText);
		}

	}
	
	/// <summary>
	/// Counts every kill, but logs to the backend only rewards above 10 while gameplay is flagged
	/// as in progress.
	/// </summary>
	public void EnemyKilled (EnemyBehavior enemy, int blobReward)
	{
		Kills++;
		if (DBConn.GamePlayInProgress && blobReward>10) {
			DBConn.LogEvent("ENEMY ABSORBED: "+blobReward);
		}
	}
	
	/// <summary>
	/// Can also be run from the inspector context menu. It leaves _ready unchanged, and
	/// InitializeWaves resets both wave counters.
	/// </summary>
	[ContextMenu("Reset Session")]
	public void ResetSession(){
		
		_player.Reset();
		
        ScoreEvents.Clear();
		
		// Clear scene
		EnemyBehavior[] eb = GameObject.FindObjectsOfType<EnemyBehavior>();
		
		for (int i = 0; i < eb.Length; i++) {
			eb[i].Despawn();
		}
		
		Projectile[] p = GameObject.FindObjectsOfType<Projectile>();
		
		for (int i = 0; i < p.Length; i++) {
			p[i].Despawn();
		}

		Explosion[] e = GameObject.FindObjectsOfType<Explosion>();
		
		for (int i = 0; i < e.Length; i++) {
			e[i].Despawn();
		}
		
		DBConn.LogEvent("NEW GAME");
		DBConn.GamePlayInProgress = true;
		
		Score = 0;
		Kills = 0;
		
        _ui.UpdateScore(Score, false);
		
		RankIndex = 0;
		
		// Cleared explicitly so the next Update sees an empty wave and spawns wave 1 of the new
		// seed.
		SpawnedMonstersOnWave.Clear();
		
		// Must run before InitializeWaves, which only appends.
		generations.Clear();

		InitializeWaves(UnityEngine.Random.Range(0, int.MaxValue));
	}
	
	/// <summary>
	/// The main camera must carry SetDistance, RotateAround and LookAtTarget components, because
	/// each one is dereferenced without a check.
	/// </summary>
	public void SetCamera(Transform target){
		GameObject camera = Camera.main.gameObject;
		if (null==camera) {
			Debug.LogError("No main Camera!");
			return;
		}
			
		SetDistance sd = camera.GetComponent<SetDistance>();
		
		sd.target = target;
		
		RotateAround ra = camera.GetComponent<RotateAround>();
		
		ra.target = target;
		
		LookAtTarget lookatTarget = camera.GetComponent<LookAtTarget>();
		
		lookatTarget.target = target;
	}
    
	#region IObservableGame implementation
	
	public void Attach (IObserver<GameEventArgs> observer)
	{
		Events+= observer.HandleEvent;
	}
	
	public void Detach (IObserver<GameEventArgs> observer)
	{
		Events-= observer.HandleEvent;
	}

	
	#endregion
	
	#region IObserver implementation
	
	public void HandleEvent (object sender, PlayerEventArgs e)
	{
		if (e.eventType == PlayerEvents.GAME_OVER) {
		}
	}
	
	#endregion
	
	public event EventHandler<GameEventArgs> Events;

	/// <summary>
	/// Falls back to the last name when RankIndex is past the end of the array.
	/// </summary>
	public string fetchRank()
	{
		if (RankNames.Length > RankIndex)
		{
			return RankNames[RankIndex];
		}
		else
		{
			return RankNames[RankNames.Length-1];
		}
	}

}


public class UsedPositions
{
	private List<WavePosition> posList;
	public UsedPositions()
	{
		posList = new List<WavePosition>();
	}
	
	/// <summary>
	/// A slot is taken when it lies within 4.9 degrees and 1.9 units of any marked one, with both
	/// bounds exclusive.
	/// </summary>
	public bool hasPosition(float angle, float dist)
	{
		bool hasPosition = false;
		
		for (int i = 0; i < posList.Count; i++)
		{
			if (angle < posList[i].angle + 4.9f) 
			{
				if (angle > posList[i].angle - 4.9f) 
				{
					if (dist < posList[i].offset + 1.9f)
					{
						if (dist > posList[i].offset - 1.9f)
						{
							hasPosition = true;
						}
					}
				}
			}
		}
		
		return hasPosition;
	}
	
	public void markPosition(float angle, float dist)
	{
		WavePosition waveposition = new WavePosition();
		
		waveposition.angle = angle;
		waveposition.offset = dist;
		
		posList.Add(waveposition);
	}
	
	public void clearPositions()
	{
		posList.Clear();
	}
	
	public struct WavePosition
	{
		public float angle;
		public float offset;
	}	

}
