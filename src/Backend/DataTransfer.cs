/*
 * Sends game account requests and telemetry to a backend server as encrypted JSON, and applies the
 * few replies it understands to its own state. Most request methods build a JSON object holding a
 * gameaction code, UTC timestamp parts, the game version, device data and one identifier. They
 * then start the DBSendWWW coroutine, which encrypts the text with Encrypt, posts it, decrypts the
 * reply with Decrypt and branches on the action code. The playerid field starts as the sentinel
 * "-1" and is filled from the CODE field of CREATEPL or GETPLRID replies. Update counts down
 * frames to fetch that id and later to send status checks, and it shares TransferInProgress and
 * the cached leaderboard with the request methods and the coroutine.
 */
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using SimpleJSON;
using Krypto;

namespace Backend
{
 /// <summary>
 /// A MonoBehaviour, so it must sit on an active GameObject: it relies on Unity calling Awake and
 /// Update, and on StartCoroutine to run every request.
 /// </summary>
 public class DataTransfer : MonoBehaviour {

   private string server;
   /// <summary>
   /// Chooses which default server Awake assigns.
   /// </summary>
   private string servertype;
   private string enc_pw;
   private string iv;
   private string salt;
   private string device_id;
   private string original_device_id;
   private string device_model;
   private string device_os;
   /// <summary>
   /// The value "-1" means no player id is known yet. PlayerIdIsSet, Update and the item, score,
   /// event, status and leaderboard requests all read it.
   /// </summary>
   private string playerid;
   /// <summary>
   /// Sent as the identifier by the device-link, message and offer requests instead of playerid.
   /// </summary>
   private string personid;
   private string playerName;
   /// <summary>
   /// Decrypted text of the last LEADBORD reply. It is cleared whenever a new leaderboard fetch
   /// starts.
   /// </summary>
   private string leaderboard;
   private string gameversion;
   /// <summary>
   /// True only between a LEADBORD reply arriving and the next FetchLeaderboard call.
   /// </summary>
   private bool leaderboard_available;
   /// <summary>
   /// Set when a request coroutine starts. It is cleared when a reply or error arrives, and also on
   /// every Update tick.
   /// </summary>
   private bool TransferInProgress;
   /// <summary>
   /// Frames between polling ticks in Update.
   /// </summary>
   private int TimerFreq;
   private int Timer;
   private int UnreadMessages;
   private int OffersAvailable;
   public bool connectionTest;
   public bool createTest;
   public bool itemTest;
   public bool eventTest;
   public bool scoreTest;
   public bool leaderTest;
   public bool getidTest;
   /// <summary>
   /// When true, Update skips status checks and a CREATEPL reply logs "GAMEPLAY START" instead of
   /// "APP START".
   /// </summary>
   public bool GamePlayInProgress;

   /// <summary>
   /// Receives the raw decrypted LEADBORD reply text, not a parsed object.
   /// </summary>
   public delegate void LeaderBoardCallDelegate(string leaderBoardJSON);
   public LeaderBoardCallDelegate LeaderBoardCallBack;

   /// <summary>
   /// Sets defaults before any request can be sent. It must run before the first call because every
   /// payload reads these fields.
   /// </summary>
   void Awake ()
   {
      servertype    = "PRODUCTION";
      TimerFreq     = 360;
      Timer         = TimerFreq;
      UnreadMessages= 0;
      OffersAvailable = 0;
      gameversion   = "1.0.1";
      
      if(servertype=="PRODUCTION"){
         server        = "gamedb.example:8080";
      }else if(servertype=="TESTING"){
         server        = "gametest.example:8080";
      }else{
         server        = "192.168.1.216:8080";
      }
      // A set environment variable replaces the server chosen above; when it is unset, the null
      // result keeps that choice.
      server        = Environment.GetEnvironmentVariable("DATATRANSFER_SERVER") ?? server;
      
      enc_pw        = "ENC_PASSWORD_PLACEHOLDER";
      iv            = "IV_PLACEHOLDER";
      salt          = "SALT_PLACEHOLDER"; 
      // These three device values go into every request payload.
      device_id     = SystemInfo.deviceUniqueIdentifier;
      device_model  = SystemInfo.deviceModel;
      device_os     = SystemInfo.operatingSystem; 
      // The name Update passes to GetPlayerID while no player id is known.
      playerName    = "NONAME";

      original_device_id = "UNKNOWN";

      leaderboard_available = false;
            
      TransferInProgress = false;
      
      createTest    = false;
      itemTest      = false;
      eventTest     = false;
      scoreTest     = false;
      leaderTest    = false;
      getidTest     = false;
      
      playerid      = "-1";
      personid      = "-1";

      GamePlayInProgress = false;

   }

   /// <summary>
   /// Polls by frame count: Timer starts at 360 and must drop below zero, so a tick fires on every
   /// 361st frame, about six seconds at 60 frames per second.
   /// </summary>
   void Update() {
       Timer--;
       if (Timer < 0){
         // GetPlayerID only starts a coroutine, so playerid cannot change before the next check. A
         // status check therefore waits for a later tick after the id arrives.
         if (playerid == "-1"){
            GetPlayerID(playerName);
         }
         if (playerid != "-1" && !GamePlayInProgress){
            CheckStatus();
         }
         Timer = TimerFreq;
         // Clears the flag on every tick, even if a request is still waiting for its reply. A
         // stuck or slow transfer therefore blocks GetLeaderboard for at most one polling period.
         TransferInProgress = false;
         }
   }

   public bool PlayerIdIsSet(){
      return (playerid != "-1");
   }

   public bool IsTransferInProgress(){
      return TransferInProgress;
   }

   public string PlayerId(){
      return playerid;
   }
   
   /// <summary>
   /// Sends a fixed test string with the device data and no timestamp. DBSendWWW has no branch for
   /// CONNTEST, so the reply is only logged.
   /// </summary>
   public void ConnectionTest(){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"] = "CONNTEST";
      cnodes["teststring"] = "ALL YOUR BASES ARE BELONG TO US";
      cnodes["device_id"]  = device_id;
      cnodes["device_model"]=device_model;
      cnodes["device_os"]  = device_os;
      string newdata       = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "CONNTEST", newdata));
   }

   /// <summary>
   /// Runs the first enabled test in the order create, score, event, leaderboard, item. If none of
   /// these five flags is set, it does nothing.
   /// </summary>
   public void ActionTest(){
      if (createTest){
         CreatePlayer("NONAME");
      }else if (scoreTest){
         UpdateScore(2023424,5,3, "ENDLESS", "Blobsy");
      }else if (eventTest){
         LogEvent("TÄTTÄRÄÄ");
      }else if (leaderTest){
         GetLeaderboard("ENDLESS");
      }else if (itemTest){
         LogItem("MEGATURBOCANNON");
      }
   }

   /// <summary>
   /// Resets playerid first, so until the CREATEPL reply sets the new id, Update's polling treats
   /// the id as unknown and sends GETPLRID.
   /// </summary>
   public void CreatePlayer(string playername){
      playerid = "-1";
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"] = "CREATEPL";
      // Each part reads the clock separately. At a boundary the parts can come from different
      // instants, for example minute 59 from one read and second 00 from the next.
      cnodes["ts_year"]    = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]   = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]     = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]    = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]  = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]  = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]    = gameversion;
      cnodes["playername"] = playername;
      cnodes["device_id"]   = device_id;
      cnodes["device_model"]=device_model;
      cnodes["device_os"]   = device_os;
      string newdata       = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "CREATEPL", newdata));
   }

   /// <summary>
   /// Same payload as CreatePlayer under CREATPRS. Nothing is reset here, and DBSendWWW only logs
   /// the reply.
   /// </summary>
   public void CreatePerson(string playername){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"] = "CREATPRS";
      cnodes["ts_year"]    = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]   = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]     = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]    = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]  = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]  = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]    = gameversion;
      cnodes["playername"] = playername;
      cnodes["device_id"]   = device_id;
      cnodes["device_model"]=device_model;
      cnodes["device_os"]   = device_os;
      string newdata       = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "CREATPRS", newdata));
   }

   /// <summary>
   /// The reply's CODE field becomes playerid in DBSendWWW. This is how Update recovers an id on
   /// each tick while it is still "-1".
   /// </summary>
   public void GetPlayerID(string playername){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "GETPLRID";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["playername"]           = playername;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "GETPLRID", newdata));
   }

   /// <summary>
   /// DBSendWWW has no branch for GETPRSID, so the reply is only logged and personid stays
   /// unchanged.
   /// </summary>
   public void GetPersonID(string playername){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "GETPRSID";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["playername"]           = playername;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "GETPRSID", newdata));
   }

   /// <summary>
   /// Identifies the caller by personid rather than playerid, as the link, message and offer
   /// requests below also do.
   /// </summary>
   public void IsDevicePersonLinked(){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "DEVCLINK";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["personid"]             = personid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "DEVCLINK", newdata));
   }

   /// <summary>
   /// Same payload as IsDevicePersonLinked but under the LNKTODEV action code.
   /// </summary>
   public void LinkPersonAndDevice(){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "LNKTODEV";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["personid"]             = personid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "LNKTODEV", newdata));
   }

   /// <summary>
   /// The reply is not parsed here, and no shown code changes UnreadMessages.
   /// </summary>
   public void FetchMessages(){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "MESSAGES";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["personid"]             = personid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "MESSAGES", newdata));
   }

   /// <summary>
   /// Adds the recipient and message text to the standard personid payload. Both are passed through
   /// as given.
   /// </summary>
   public void SendMessage(string message, string recipient){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "SENDMSSG";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["personid"]             = personid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      cnodes["recipient"]            = recipient;
      cnodes["message"]              = message;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "SENDMSSG", newdata));
   }

   /// <summary>
   /// The reply is not parsed here, and no shown code changes OffersAvailable.
   /// </summary>
   public void FetchOffer(){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "FTCOFFER";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["personid"]             = personid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "FTCOFFER", newdata));
   }

   /// <summary>
   /// Passes offerid and createddate through as strings, without checking their form.
   /// </summary>
   public void UseOffer(string offerid, string createddate){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "USEOFFER";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["personid"]             = personid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      cnodes["offerid"]              = offerid;
      cnodes["createddate"]          = createddate;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "USEOFFER", newdata));
   }

   /// <summary>
   /// Sends the item name under new_item with the current playerid, even while playerid is still
   /// "-1".
   /// </summary>
   public void LogItem(string item){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "INSRTITM";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["playerid"]             = playerid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["new_item"]             = item;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "INSRTITM", newdata));
   }

   /// <summary>
   /// Records one game result for the current playerid.
   /// </summary>
   public void UpdateScore(int score, int difficulty, int wave, string gametype, string charID){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "UPDSCORE";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["playerid"]             = playerid;
      cnodes["original_device_id"]   = original_device_id;
      // Using AsInt writes score, wave and difficulty as JSON numbers. The other fields, including
      // version and the ids, go out as strings.
      cnodes["score"].AsInt          = score;
      cnodes["wave"].AsInt           = wave;
      cnodes["difficulty"].AsInt     = difficulty;
      cnodes["gametype"]             = gametype;
      cnodes["charid"]               = charID;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "UPDSCORE", newdata));
   }

   /// <summary>
   /// Also called from DBSendWWW after a CREATEPL reply, so creating a player starts a second
   /// request.
   /// </summary>
   public void LogEvent(string eventtype){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "NEWEVENT";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["playerid"]             = playerid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["eventtype"]            = eventtype;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "NEWEVENT", newdata));
   }

   /// <summary>
   /// Update sends this only when playerid is known and no gameplay is in progress. DBSendWWW's
   /// STATSCHK branch does nothing with the reply.
   /// </summary>
   public void CheckStatus(){
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "STATSCHK";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["playerid"]             = playerid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "STATSCHK", newdata));
   }

   /// <summary>
   /// Clears the cache before sending. From now until the LEADBORD reply arrives, GetLeaderboard
   /// finds nothing available.
   /// </summary>
   public void FetchLeaderboard(string gametype){
      leaderboard = string.Empty;
      leaderboard_available = false;
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "LEADBORD";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["gametype"]             = gametype;
      cnodes["playerid"]             = playerid;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "LEADBORD", newdata));
   }

   /// <summary>
   /// Same as the one-argument overload, but also sends charid to narrow the request.
   /// </summary>
   public void FetchLeaderboard(string gametype, string charID){
      leaderboard = string.Empty;
      leaderboard_available = false;
      JSONNode cnodes = JSON.Parse("{}");
      cnodes["gameaction"]           = "LEADBORD";
      cnodes["ts_year"]              = System.DateTime.UtcNow.ToString("yyyy");
      cnodes["ts_month"]             = System.DateTime.UtcNow.ToString("MM");
      cnodes["ts_day"]               = System.DateTime.UtcNow.ToString("dd");
      cnodes["ts_hour"]              = System.DateTime.UtcNow.ToString("HH");
      cnodes["ts_minute"]            = System.DateTime.UtcNow.ToString("mm");
      cnodes["ts_second"]            = System.DateTime.UtcNow.ToString("ss");
      cnodes["version"]              = gameversion;
      cnodes["gametype"]             = gametype;
      cnodes["charid"]               = charID;
      cnodes["original_device_id"]   = original_device_id;
      cnodes["playerid"]             = playerid;
      cnodes["device_id"]            = device_id;
      cnodes["device_model"]         = device_model;
      cnodes["device_os"]            = device_os;
      string newdata                 = cnodes.ToString();
      StartCoroutine(this.DBSendWWW(server, "LEADBORD", newdata));
   }
   
   /// <summary>
   /// Returns the previously cached board and starts a fresh fetch. Trace: after a reply, the first
   /// call returns that text; a second call before the new reply returns empty, because the fetch
   /// cleared the cache. While a transfer is in progress, it returns empty and starts nothing.
   /// </summary>
   public string GetLeaderboard(string gametype){
      if(TransferInProgress){
         return string.Empty;
      }
      // Copied before FetchLeaderboard clears both fields; without these copies, the method could
      // never return the cached text.
      string held = leaderboard;
      bool available = leaderboard_available;
      FetchLeaderboard(gametype);
      if(available){
         return held;
      }
      else{
         return string.Empty;
      }
   }

   /// <summary>
   /// Coroutine behind every request. The server parameter hides the field of the same name, and
   /// the action code picks what happens with the reply.
   /// </summary>
   public IEnumerator DBSendWWW(string server, string action, string gamedata){
      TransferInProgress = true;

      DESforDummies ds = new DESforDummies();

      Debug.Log(gamedata);

      // With useHashing set to false, the key string's UTF-8 bytes are used directly as the
      // TripleDES key.
      string enc_gamedata = Encrypt(gamedata, "KEY_PLACEHOLDER1", false);

      WWWForm form = new WWWForm();
      Debug.Log("WWW FORM CREATED--------------");
      form.AddField("data", enc_gamedata);
      // Supplying a form makes WWW send a POST with the encrypted text in the field named data.
      WWW response = new WWW("http://" + server, form);
      // Suspends the coroutine until the request finishes or fails. The code after this runs on a
      // later frame.
      yield return response;
      // On a network or HTTP error the reply is dropped. playerid and the leaderboard cache stay
      // unchanged.
      if(!String.IsNullOrEmpty(response.error)){
         Debug.Log("ERROR SENDING ------------");
         TransferInProgress = false;
      }else{
         // Cleared before decrypting, so if Decrypt or JSON parsing throws and ends the coroutine,
         // the flag is not left set.
         TransferInProgress = false;
         Debug.Log("RESPONSE ---------------");
         Debug.Log(response.text);
         
         // The reply must use the same layout Encrypt produces: 8 cipher characters, a
         // 12-character IV, then the rest of the cipher text.
         string decoded = Decrypt(response.text, "KEY_PLACEHOLDER1", false);
         Debug.Log(decoded);
         // The CODE field of the reply becomes the new playerid, and an event is logged right away
         // with that id.
         if(action=="CREATEPL"){
            JSONNode js    = JSONNode.Parse(decoded);
            Debug.Log("PlayerID="+ js["CODE"]);
            playerid       = js["CODE"];
            if(!GamePlayInProgress){
               LogEvent("APP START");
            }else{
               LogEvent("GAMEPLAY START");
            }
         }else if(action=="GETPLRID"){
            JSONNode js    = JSONNode.Parse(decoded);
            Debug.Log("PlayerID="+ js["CODE"]);
            playerid       = js["CODE"];
         }else if(action=="LEADBORD"){
            leaderboard    = decoded;
            leaderboard_available = true;
            if (LeaderBoardCallBack != null) {
               LeaderBoardCallBack(leaderboard);
            }
         }else if(action=="STATSCHK"){
         }
      }
      // Releases the request. The flag is cleared again here because the error branch reaches this
      // line too.
      response.Dispose();
      TransferInProgress = false;
    }
    

    /// <summary>
    /// Encrypts UTF-8 text with TripleDES and returns base64 with the random IV spliced in after
    /// the first 8 characters. Decrypt undoes exactly this layout.
    /// </summary>
    public string Encrypt(string toEncrypt, string key, bool useHashing)
    {
        byte[] keyArray;
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
        if (useHashing)
        {
            var hashmd5 = new MD5CryptoServiceProvider();
            // An MD5 hash is always 16 bytes, which is a valid two-key TripleDES key length for
            // any key string.
            keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
        }
        else
        {
            // Without hashing, the key's UTF-8 bytes must be 16 or 24 long, or setting Key throws.
            keyArray = UTF8Encoding.UTF8.GetBytes(key);
        }
        // The provider generates a random IV on creation and only the key is replaced. Its default
        // mode is CBC with PKCS7 padding.
        var tdes = new TripleDESCryptoServiceProvider();
        tdes.Key = keyArray;
        ICryptoTransform transform = tdes.CreateEncryptor();
        // PKCS7 pads to whole 8-byte blocks: 20 bytes of text become 24 bytes, which is 32 base64
        // characters. Output is never shorter than 8 bytes, or 12 characters.
        byte[] resultArray = transform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        var base64str = Convert.ToBase64String(resultArray, 0, resultArray.Length);
        // An 8-byte IV always encodes to exactly 12 base64 characters, the last one being "=",
        // which is the fixed width Decrypt slices out.
        var random_iv = Convert.ToBase64String(tdes.IV);
        // For a 32-character cipher string the result is 44 characters: cipher characters 0 to 7,
        // then 12 IV characters, then cipher characters 8 to 31.
        return base64str.Substring(0, 8) + random_iv + base64str.Substring(8);
    }

    /// <summary>
    /// Reverses Encrypt's layout and must be given the same key and useHashing value, or decryption
    /// fails or yields wrong text.
    /// </summary>
    public string Decrypt(string cipherString, string key, bool useHashing)
    {
        // Joins characters 0 to 7 with everything from index 20 to rebuild the cipher base64.
        // Input shorter than 20 characters makes Substring throw.
        byte[] cipherBytes = Convert.FromBase64String(cipherString.Substring(0, 8) + cipherString.Substring(20));
        // Characters 8 to 19 are the 12 base64 characters of the 8-byte IV that Encrypt inserted.
        byte[] iv = Convert.FromBase64String(cipherString.Substring(8, 12));
        // Hash the key
        byte[] keyArray;
        if (useHashing) {
            var hashmd5 = new MD5CryptoServiceProvider();
            keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
            // Clears the hash object once the key has been derived.
            hashmd5.Clear();  
        } else {
            keyArray = UTF8Encoding.UTF8.GetBytes(key);
        }

        // Prepare the decryptor
        var tdes = new TripleDESCryptoServiceProvider();
        tdes.Key = keyArray;
        // Uses the IV from the message, since Encrypt generated a fresh random one for each call.
        tdes.IV = iv;
        ICryptoTransform transform = tdes.CreateDecryptor();
        // A wrong key or IV, or damaged cipher text, usually makes this throw a padding error
        // rather than return garbage.
        byte[] resultArray = transform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
        tdes.Clear();  
        return UTF8Encoding.UTF8.GetString(resultArray);
    }
}

}
