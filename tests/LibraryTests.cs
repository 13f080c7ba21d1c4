/*
 * Drives the library's components outside any scene by building GameObjects by hand, running
 * frames with Engine.Step and letting simulated seconds pass with the host's "wait" command. The
 * assertions read results back through public members. Make, Dormant, Sound and SourceOn build
 * hierarchies, wrap sound lookups and find the pooled audio source a caller is playing on. Every
 * test inherits GameTestBase, so it starts from a reset engine, fresh SlimeTools services and its
 * own save folder. Objects made in one test therefore never reach the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BranoRix.Animations.IK;
using BranoRix.Utilities;
using PathologicalGames;
using RalraRix.Data;
using RalraRix.UI;
using XUPorterJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The library parts that no scene starts, each through its own public calls.
/// </summary>
public class LibraryTests : GameTestBase
{
    /// <summary>
    /// Creates a named object, optionally under a parent.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // SetParent with false keeps the local position and rotation as set, so a child's
        // localPosition is measured from its parent. With no parent the object stays at the scene
        // root.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Returns the added component rather than the object, so callers can chain further setup on
    /// it.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    // An inactive object, as a prefab or a hidden part of a scene: it wakes when first activated.
    static GameObject Dormant(string name, params Type[] components)
    {
        // Deactivated before any component is added, so none of the components wake until the test
        // has filled their fields and calls SetActive(true).
        GameObject go = Make(name);
        go.SetActive(false);
        foreach (Type type in components)
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Sets only category and id, the pair every lookup in these tests uses.
    /// </summary>
    static SoundData Sound(string category, string id)
    {
        return new SoundData { SoundCategory = category, SoundID = id };
    }

    // The pooled 3-D source a caller plays on, if any.
    static AudioSource SourceOn(GameObject caller)
    {
        // GetComponentInChildren skips inactive components by default and also searches the caller
        // itself. A pooled source that was detached or deactivated after its clip therefore reads
        // as null. None of these callers has an AudioSource of its own.
        return caller.GetComponentInChildren<AudioSource>();
    }

    [Fact]
    public void SoundPlaysClipsByCategoryAndIdFromThePool()
    {
        SoundManager sounds = SoundManager.instance;

        // 2-D: a window from its layout plays its open and close sounds on the manager's own source.
        WindowBase window = SlimeTools.UI.WindowDic["ConfirmDialog"];
        // One frame runs before the manager's own source is read and the window is opened.
        Engine.Step();
        AudioSource managerSource = sounds.GetComponent<AudioSource>();
        // Opening starts a 2-D sound on the manager's source. After 1.1 simulated seconds it has
        // stopped, and closing starts another.
        window.Open();
        Assert.True(managerSource.isPlaying);
        Do("wait 1.1");
        Assert.False(managerSource.isPlaying);
        window.Close();
        Assert.True(managerSource.isPlaying);
        // Clip gives null for an unknown id and for an unknown category. It also gives null for
        // the id "Default" under UI.
        Assert.Null(sounds.Clip(Sound("UI", "Nope")));
        Assert.Null(sounds.Clip(Sound("Nope", "WindowOpen")));
        Assert.Null(sounds.Clip(Sound("UI", "Default")));

        // 3-D: a pooled source under the caller, handed back when its clip ends and used again.
        GameObject caller = Make("Caller");
        // The pooled source goes under the caller and plays "Death". After 1.1 seconds it has left
        // the caller and is inactive.
        sounds.Play3dClipOnce(Sound("Enemy", "Death"), caller);
        AudioSource source = SourceOn(caller);
        Assert.Equal("Death", source.clip.name);
        Assert.True(source.isPlaying);
        Do("wait 1.1");
        Assert.Null(SourceOn(caller));
        Assert.False(source.gameObject.activeSelf);
        // The next play reuses the very same source object from the pool.
        sounds.Play3dClipOnce(Sound("Enemy", "Attack"), caller);
        Assert.Same(source, SourceOn(caller));
        Do("wait 1.1");
        // An id with no clip leaves no source on the caller.
        sounds.Play3dClipOnce(Sound("Enemy", "Nope"), caller);
        Assert.Null(SourceOn(caller));

        // A requested source stays with its caller until released.
        GameObject held = sounds.RequestAudioSource(Sound("Enemy", "Absorbed"), caller);
        held.GetComponent<AudioSource>().Play();
        Do("wait 2");
        Assert.Same(held.transform.parent, caller.transform);
        sounds.ReleaseAudioSource(held);
        Assert.False(held.activeSelf);
        Assert.Null(SourceOn(caller));
        // A request for a sound no collection holds keeps no source from the pool.
        Assert.Null(sounds.RequestAudioSource(Sound("Enemy", "Nope"), caller));
        Assert.False(held.activeSelf);

        // SoundPlayer: one of a key's sounds at random; unknown keys play nothing.
        SoundPlayer player = Make<SoundPlayer>("Enemy");
        // One slot, keyed "Death", holds two sounds. PlaySound picks either, so the clip name is
        // checked against both.
        player.sounds.Add(new MultiSoundSlot { key = "Death", sounds = new List<SoundData> { Sound("Enemy", "Death"), Sound("Enemy", "Attack") } });
        Engine.Step();
        // SoundEvent with a key no slot holds plays nothing.
        player.SoundEvent("Nope");
        Assert.Null(SourceOn(player.gameObject));
        player.PlaySound("Death");
        Assert.Contains(SourceOn(player.gameObject).clip.name, new[] { "Death", "Attack" });
        // A fresh copy plays before its Start has run.
        SoundPlayer copy = UnityEngine.Object.Instantiate(player.gameObject).GetComponent<SoundPlayer>();
        copy.PlaySound("Death");
        Assert.NotNull(SourceOn(copy.gameObject));
    }

    [Fact]
    public void WindowsOpenCloseToggleAndLockThroughTheUIManager()
    {
        UIManager ui = SlimeTools.UI;
        // The step comes before WindowDic is read; the confirm window starts inactive.
        Engine.Step();
        WindowBase confirm = ui.WindowDic["ConfirmDialog"];
        Assert.False(confirm.gameObject.activeSelf);
        List<bool> calls = new List<bool>();
        // OpenCloseEvent receives true on each open and false on each close.
        confirm.OpenCloseEvent = calls.Add;

        ui.OpenWindow("ConfirmDialog");
        // The second open of an open window adds no event, so calls ends as exactly true, false.
        ui.OpenWindow("ConfirmDialog");
        Assert.True(confirm.IsOpen && confirm.gameObject.activeSelf);
        Assert.True(confirm.windowAnimator.GetBool(Animator.StringToHash("Visible")));
        // Closing clears IsOpen and the animator's Visible flag but leaves the object active.
        // UIEVENT_Hidden, called here directly, is what deactivates it.
        ui.ToggleWindow("ConfirmDialog");
        Assert.False(confirm.IsOpen);
        Assert.False(confirm.windowAnimator.GetBool(Animator.StringToHash("Visible")));
        confirm.UIEVENT_Hidden();
        Assert.False(confirm.gameObject.activeSelf);
        Assert.Equal(new[] { true, false }, calls);

        // While LockWindow is set, OpenWindow leaves the window closed.
        confirm.LockWindow = true;
        ui.OpenWindow("ConfirmDialog");
        Assert.False(confirm.IsOpen);
        confirm.LockWindow = false;
        // An unknown name is ignored without an exception.
        ui.OpenWindow("Nope");
        ui.OpenAllWindows();
        Assert.All(ui.WindowList, w => Assert.True(w.IsOpen));
        ui.CloseAllWindows();
        Assert.All(ui.WindowList, w => Assert.False(w.IsOpen));

        Assert.NotNull(ui.GetWindow<ConfirmDialog>("ConfirmDialog"));
        // GetWindow returns null when the named window lacks the requested component type.
        Assert.Null(ui.GetWindow<NoticeDialog>("ConfirmDialog"));
        ui.InstantiateWindow("ConfirmDialog");
        ui.InstantiateWindow("Nope");
        // After both instantiate calls the list holds five windows.
        Assert.Equal(5, ui.WindowList.Count);
        ui.RemoveWindow("ConfirmDialog");
        // Unity's Destroy takes effect at the end of the frame, hence the step. A destroyed object
        // then converts to false, and the list is back to four.
        Engine.Step();
        Assert.False(confirm);
        Assert.Equal(4, ui.WindowList.Count);

        // The reward pop-up shows the item's icon, or the Locked one.
        RewardPopUp reward = ui.GetWindow<RewardPopUp>("RewardPopUp");
        // The first argument fills ItemNameLabel; the second selects the icon sprite.
        reward.ShowItemPopUp("Gunner", "Gunner");
        Image icon = FindUtilities.SearchHierarchyForComponent<Image>(reward.transform, "Icon");
        Assert.Equal("Gunner", FindUtilities.SearchHierarchyForComponent<Text>(reward.transform, "ItemNameLabel").text);
        Assert.Equal("Gunner", icon.sprite.name);
        // An icon name with no sprite shows the "Locked" sprite instead.
        reward.ShowRewardPopUp("25 Blobs", "Nope");
        Assert.Equal("Locked", icon.sprite.name);
        EventSystem.Click(FindUtilities.SearchHierarchyForTransform(reward.transform, "OKButton").gameObject);
        Assert.False(ui.WindowDic["RewardPopUp"].IsOpen);

        // The older results window and the dialog box, built as a scene holds them.
        ResultsWindow results = Dormant("Results", typeof(Animator), typeof(WindowBase), typeof(ResultsWindow)).GetComponent<ResultsWindow>();
        foreach (string name in new[] { "Score", "Wave", "RankLabel", "ResultsLabel" })
            Make<Text>(name, results.transform);
        Button retry = Make<Button>("Retry", results.transform);
        Make<Button>("MainMenu", results.transform);
        int retries = 0;
        results.gameObject.SetActive(true);
        results.ShowResults(1500, 7, "Great", () => retries++);
        // 1500 is shown with a thousands separator. ResultsLabel at index 3 reads "Results", not
        // the rank text passed in.
        Assert.Equal("1,500", results.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("7", results.transform.GetChild(1).GetComponent<Text>().text);
        Assert.Equal("Results", results.transform.GetChild(3).GetComponent<Text>().text);
        Assert.True(results.GetComponent<WindowBase>().IsOpen);
        // Retry runs the callback once and closes the window.
        EventSystem.Click(retry.gameObject);
        Assert.Equal(1, retries);
        Assert.False(results.GetComponent<WindowBase>().IsOpen);

        // Header sits at index 0 and Description at index 1.
        UIDialogWindow dialog = Dormant("Dialog", typeof(UIDialogWindow)).GetComponent<UIDialogWindow>();
        Make<Text>("Header", dialog.transform);
        Make<Text>("Description", dialog.transform);
        Button ok = Make<Button>("Confirm", dialog.transform);
        int confirmed = 0;
        dialog.Show("Title", "Text", () => confirmed++);
        Assert.Equal("Text", dialog.transform.GetChild(1).GetComponent<Text>().text);
        // Confirm runs the action and deactivates the dialog.
        EventSystem.Click(ok.gameObject);
        Assert.False(dialog.gameObject.activeSelf);
        // This Show passes no action, yet the count reaches 2, so clicking Confirm here still runs
        // the action given to the earlier Show.
        dialog.Show("Again", "Same action");
        EventSystem.Click(ok.gameObject);
        Assert.Equal(2, confirmed);

        // The score pop-up scales in, holds two seconds, then fades.
        ScorePopUp pop = Dormant("ScorePopUp", typeof(CanvasGroup), typeof(ScorePopUp)).GetComponent<ScorePopUp>();
        Make<Text>("Label", Make("Scale", pop.transform).transform);
        pop.gameObject.SetActive(true);
        // Alpha starts at 0 so the step after Show proves Show raised it to 1.
        pop.GetComponent<CanvasGroup>().alpha = 0;
        pop.Show("+10");
        Engine.Step();
        Assert.Equal("+10", pop.GetComponentInChildren<Text>().text);
        Assert.Equal(1f, pop.GetComponent<CanvasGroup>().alpha);
        Do("wait 2.5");
        // At 2.5 seconds, half a second past the two-second hold, alpha is about 0.5, which
        // implies a fade of about one second. By 3.5 seconds it is 0.
        Assert.InRange(pop.GetComponent<CanvasGroup>().alpha, 0.4f, 0.6f);
        Do("wait 1");
        Assert.Equal(0f, pop.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void WidgetsFollowTheirValuesAndSelections()
    {
        GameObject cam = Make("Camera");
        cam.AddComponent<Camera>();
        // The MainCamera tag makes this the camera that Camera.main returns. Its 30/45 degree
        // rotation is what the billboard must copy.
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
        // An EventSystem exists so selection and drag events have a current system.
        Make<EventSystem>("EventSystem");

        // Radial bar: the fill follows the value at FillSpeed per second.
        RadialProgressBar bar = Make<Animator>("Bar").gameObject.AddComponent<RadialProgressBar>();
        bar.FillImage = Make<Image>("Fill", bar.transform);
        Engine.Step();
        // A value of 2 is past the full fill. After 0.5 seconds the fill is about 0.5, one unit
        // per second, and after 1.5 seconds it stops at 1.
        bar.Value = 2f;
        Do("wait 0.5");
        Assert.InRange(bar.FillImage.fillAmount, 0.45f, 0.55f);
        Do("wait 1");
        Assert.Equal(1f, bar.FillImage.fillAmount);
        // HardSetValue lands on 0.2 in a single step instead of easing.
        bar.HardSetValue(0.2f);
        Engine.Step();
        Assert.Equal(0.2f, bar.FillImage.fillAmount, 3);
        bar.Show();
        Assert.True(bar.GetComponent<Animator>().GetBool(Animator.StringToHash("Visible")));
        bar.Hide();
        Assert.False(bar.GetComponent<Animator>().GetBool(Animator.StringToHash("Visible")));

        // Scroll list: four 100-wide items in a 400-wide view; the selection eases to the middle.
        Canvas canvas = Make<Canvas>("Canvas");
        ScrollToSelected scroll = Make<RectTransform>("Scroll", canvas.transform).gameObject.AddComponent<ScrollToSelected>();
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(400, 100);
        scroll.vertical = false;
        scroll.content = Make<RectTransform>("Content", scroll.transform);
        Button[] items = new Button[4];
        for (int i = 0; i < items.Length; i++)
        {
            RectTransform item = Make<RectTransform>("Item" + i, scroll.content);
            item.sizeDelta = new Vector2(100, 100);
            item.anchoredPosition = new Vector2(i * 100, 0);
            items[i] = item.gameObject.AddComponent<Button>();
        }
        Func<float> x = () => scroll.content.anchoredPosition.x;
        scroll.content.anchoredPosition = new Vector2(1000, 0);
        // Content placed far off at 1000 is brought back within one step to 150, the position that
        // centres item 0.
        Engine.Step();
        Assert.Equal(150f, x(), 1);
        scroll.Next();
        // The explicit selection of item 2 decides the target, not the preceding Next.
        items[2].Select();
        Do("wait 4");
        // Each selection puts content at 150 minus the item's x. Item 2 at 200 gives -50, item 3
        // gives -150, and Next from item 3 wraps to item 0, giving 150.
        Assert.Equal(-50f, x(), 0);
        scroll.Next();
        Do("wait 4");
        Assert.Equal(-150f, x(), 0);
        scroll.Next();
        Do("wait 4");
        Assert.Equal(150f, x(), 0);
        // Previous from item 0 wraps back to item 3.
        scroll.Previous();
        Engine.Step();
        Assert.Same(items[3].gameObject, EventSystem.current.currentSelectedGameObject);
        // Starting a drag drops the scroll target and clears the selection.
        scroll.OnBeginDrag(new PointerEventData(EventSystem.current));
        Assert.False(scroll.hasTarget || EventSystem.current.currentSelectedGameObject);

        // Sliding menu: closed at start; disabled buttons fade their icon.
        SlidingMenu menu = Make<SlidingMenu>("Menu");
        menu.Anim = menu.gameObject.AddComponent<Animator>();
        menu.Structure = new SlidingMenu.MenuStructure();
        menu.Structure.MapButton = Make<Button>("Map", menu.transform);
        menu.Structure.SettingsButton = Make<Button>("Settings", menu.transform);
        // The icon is looked for under a "Frame" child of each button.
        Image mapIcon = Make<Image>("Icon", Make("Frame", menu.Structure.MapButton.transform).transform);
        Make<Image>("Icon", Make("Frame", menu.Structure.SettingsButton.transform).transform);
        int toggled = 0;
        menu.onSlidingMenuToggled = () => toggled++;
        // A Toggle before the first frame still leaves ShowBool false after the step; the second
        // Toggle sets it. Both calls fire onSlidingMenuToggled.
        menu.Toggle();
        Engine.Step();
        Assert.False(menu.Anim.GetBool(Animator.StringToHash("ShowBool")));
        menu.Toggle();
        Assert.True(menu.Anim.GetBool(Animator.StringToHash("ShowBool")));
        Assert.Equal(2, toggled);
        // Disabling a button dims its icon's alpha to 0.3; AllButEdit restores interactability and
        // alpha 1.
        menu.DeactivateAllButSettings();
        Assert.False(menu.Structure.MapButton.interactable);
        Assert.Equal(0.3f, mapIcon.color.a, 3);
        Assert.True(menu.Structure.SettingsButton.interactable);
        menu.AllButEdit();
        Assert.True(menu.Structure.MapButton.interactable);
        Assert.Equal(1f, mapIcon.color.a);

        // Fade and colour lerp: up over transition seconds, then back down.
        UI_FadeBehavior fade = Make<UI_FadeBehavior>("Fade");
        UI_ColorLerpBehavior lerp = Make<Image>("Lerp").gameObject.AddComponent<UI_ColorLerpBehavior>();
        lerp.Color_1 = new Color(0, 0, 0, 1);
        lerp.Color_2 = Color.white;
        // Both effects reach about half way at 0.5 seconds, a one-second transition.
        Do("wait 0.5");
        Assert.InRange(fade.GetComponent<CanvasGroup>().alpha, 0.45f, 0.55f);
        Assert.InRange(lerp.GetComponent<Image>().color.r, 0.45f, 0.55f);
        // At 1.75 seconds the fade is 0.75 seconds into its way down, so alpha is about 1 - 0.75 =
        // 0.25.
        Do("wait 1.25");
        Assert.InRange(fade.GetComponent<CanvasGroup>().alpha, 0.2f, 0.3f);

        // Resize: the child's size plus the added size.
        ResizeBasedOnChild resize = Make<RectTransform>("Box").gameObject.AddComponent<ResizeBasedOnChild>();
        resize.child = Make<RectTransform>("Child", resize.transform);
        resize.child.sizeDelta = new Vector2(200, 80);
        resize.SizeDt = new Vector2(20, 10);
        // SendMessage calls Resize by name. The size comes out as 200 + 20 by 80 + 10.
        resize.gameObject.SendMessage("Resize");
        Assert.Equal(new Vector2(220, 90), ((RectTransform)resize.transform).sizeDelta);

        // Billboard: turns to the camera's orientation.
        Transform board = Make<CameraFacingBillboard>("Board").transform;
        Engine.Step();
        // After one frame the board's forward matches the camera's within 1e-4.
        Assert.True(Vector3.Distance(cam.transform.forward, board.forward) < 1e-4f);

#pragma warning disable 618
        // Unit HUD: placed over the unit's collider top by the UI camera above it; gone with its unit.
        Transform ui = Make<Camera>("UICamera").transform;
        // The HUD sits under a UI camera placed away from the unit. The main camera is reset to
        // face straight down z at the unit.
        ui.position = new Vector3(100, 0, 0);
        cam.transform.rotation = Quaternion.identity;
        Transform unit = Make<BoxCollider>("Unit").transform;
        unit.position = new Vector3(0, 0, 10);
        UnitHUD hud = Make<UnitHUD>("HUD", ui);
        hud.target = unit;
        // A HUD with no target is gone after the first frame.
        UnitHUD lost = Make<UnitHUD>("Lost");
#pragma warning restore 618
        Engine.Step();
        Assert.True(Vector3.Distance(new Vector3(0, 1, 0), hud.transform.position) < 1e-3f);
        Assert.False(lost);
        UnityEngine.Object.Destroy(unit.gameObject);
        // Two frames are needed: the unit's Destroy lands at the end of the first, and the HUD's
        // own removal lands at the end of the second.
        Engine.Step();
        Engine.Step();
        Assert.False(hud);
    }

    /// <summary>
    /// Logs its name plus the year it was updated with, to record the order trackers run in.
    /// </summary>
    class OrderTracker : TimeTracker
    {
        List<string> _log;
        public OrderTracker(string name, List<string> log) : base(name) { _log = log; }
        /// <summary>
        /// Appends Name + year, for example "B2020".
        /// </summary>
        public override void Update(DateTime now) { _log.Add(Name + now.Year); }
    }

    [Fact]
    public void DataIsSavedAndLoadedAsTextAndJson()
    {
        DAO dao = new DAO();
        string file = Path.Combine(SaveFolder, "data.txt");
        string text;
        // A missing file gives false from LoadString and null from LoadJSONObject, not an
        // exception.
        Assert.False(dao.LoadString(file, out text));
        Assert.Null(dao.LoadJSONObject(file));
        Assert.True(dao.SaveString(file, "hello"));
        Assert.True(dao.LoadString(file, out text));
        Assert.Equal("hello", text);
        MiniJSON.JSON json = new MiniJSON.JSON();
        // Stored as a long, since that is the type the round trip is compared against.
        json["Score"] = 12L;
        Assert.True(dao.SaveObjectToJSON(file, json));
        Assert.Equal(12L, dao.LoadJSONObject(file)["Score"]);
        // Saving a null object reports false.
        Assert.False(dao.SaveObjectToJSON(file, null));
        dao.SaveString(file, "");
        // An empty file also loads as null.
        Assert.Null(dao.LoadJSONObject(file));
        Assert.Equal("Blobsy", (string)((MiniJSON.JSON)dao.LoadJSONObjectFromResources("Data/Characters")["Blobsy"])["ID"]);
        // A missing resource gives an object with empty fields, not null.
        Assert.Empty(dao.LoadJSONObjectFromResources("Data/Nope").fields);

        // Time tracking: trackers run in the order added; its properties survive a save.
        TimeTracking tracking = new TimeTracking();
        tracking.LoadProperties();
        List<string> log = new List<string>();
        foreach (string name in new[] { "B", "A", "B" })
            tracking.AddTracker(new OrderTracker(name, log));
        tracking.UpdateTimer(new DateTime(2020, 1, 1));
        Assert.Equal(new[] { "B2020", "A2020" }, log);
        tracking.TimeProperties["Last"].Value = 5;
        // A fresh TimeTracking sees the saved value after LoadProperties.
        tracking.SaveProperties();
        TimeTracking loaded = new TimeTracking();
        loaded.LoadProperties();
        Assert.Equal(5, loaded.TimeProperties.GetProperty<int>("Last"));

        // MiniJSON extensions.
        Hashtable table = new Hashtable { { "name", "Blob" }, { "score", 3 } };
        Hashtable back = table.toJson().hashtableFromJson();
        Assert.Equal("Blob", back["name"]);
        Assert.Equal(3.0, Convert.ToDouble(back["score"]));
        Assert.Equal("x", new Dictionary<string, string> { { "a", "x" } }.toJson().hashtableFromJson()["a"]);
        Assert.Equal(2, "[1, \"two\"]".arrayListFromJson().Count);
        // Each parser returns null when the text holds the other kind of JSON value.
        Assert.Null("[1]".hashtableFromJson());
        Assert.Null("{}".arrayListFromJson());
    }

    [Fact]
    public void MetersFollowTheirRules()
    {
        // Charging for two steps raises 50 to 70, 10 a step.
        BatteryMeter battery = new BatteryMeter(50, 10, 1);
        battery.ActivityLevel = Intensity.Charging;
        battery.Step(2);
        Assert.Equal(70, battery.Remaining);
        // With RecoveryModifier 2 one step gives 90, still Normal. The next would give 110 but
        // stops at 100, which is Well_Rested.
        battery.RecoveryModifier = 2;
        battery.Step(1);
        Assert.Equal(EnergyState.Normal, battery.State);
        battery.Step(1);
        Assert.Equal(100, battery.Remaining);
        Assert.Equal(EnergyState.Well_Rested, battery.State);
        battery.ActivityLevel = Intensity.Low;
        battery.Step(2);
        battery.ActivityLevel = Intensity.Moderate;
        battery.Step(2);
        battery.ActivityLevel = Intensity.High;
        battery.Step(2);
        // Six steps at Low, Moderate and High cost 12 in all. One more High step with
        // ConsumptionModifier 2 takes 88 to 82.
        Assert.Equal(88, battery.Remaining);
        battery.ConsumptionModifier = 2;
        battery.Step(1);
        Assert.Equal(82, battery.Remaining);
        battery.Init(30);
        Assert.Equal(EnergyState.Tired, battery.State);
        // A drain far past empty stops at 0, which is Very_tired.
        battery.Step(100);
        Assert.Equal(0, battery.Remaining);
        Assert.Equal(EnergyState.Very_tired, battery.State);

        // Sand moves at 2 a step: three steps take Top from 10 to 4 and Bottom from 0 to 6.
        HourGlassMeter glass = new HourGlassMeter(2);
        glass.Init(10, 0);
        glass.Step(3);
        Assert.Equal(4, glass.Top);
        Assert.Equal(6, glass.Bottom);
        // Filling 200 tops out at 100, so consuming 30 leaves 70.
        glass.Fill(200);
        glass.Consume(30);
        Assert.Equal(70, glass.Top);
        glass.Init(50, 90);
        // Ten steps move 20. Top falls from 50 to 30, while Bottom stops at 100 instead of 110.
        glass.Step(10);
        Assert.Equal(30, glass.Top);
        Assert.Equal(100, glass.Bottom);
        // Flushing more than Bottom holds stops at 0.
        glass.Flush(150);
        Assert.Equal(0, glass.Bottom);

        AccumulatorMeter meter = new AccumulatorMeter();
        meter.Init(30);
        // Withdraw hands back only what is held: 30 of the 50 asked.
        Assert.Equal(30, meter.Withdraw(50));
        Assert.Equal(0, meter.Collected);
        meter.Accumulate(150);
        meter.Decrease(30);
        // Accumulating 150 leaves 100, since 100 - 30 - 20 gives the 50 asserted.
        Assert.Equal(20, meter.Withdraw(20));
        Assert.Equal(50, meter.Collected);
        meter.Flush();
        Assert.Equal(0, meter.Collected);
    }

    // A straight chain along z, as bones point: root at the origin, two bones of length 1, the effector at (0, 0, 2).
    static List<Transform> Chain()
    {
        // Root at the origin, elbow at z = 1, tip at z = 2; the tip is the effector.
        Transform root = Make("Root").transform;
        Transform elbow = Make("Elbow", root).transform;
        elbow.localPosition = Vector3.forward;
        Transform tip = Make("Tip", elbow).transform;
        tip.localPosition = Vector3.forward;
        return new List<Transform> { root, elbow, tip };
    }

    [Fact]
    public void InverseKinematicsBringsTheChainToTheTargetWithinLimits()
    {
        List<Transform> bones = Chain();
        // The target is about 1.80 from the root, under the chain's reach of 2.
        Vector3 target = new Vector3(0.8f, 0.6f, 1.5f);
        CCD.CCDResult result = CCD.CCDResult.Processing;
        for (int i = 0; i < 40 && result == CCD.CCDResult.Processing; i++)
            result = CCD.IterateStep(bones, null, target, 1 - i % 2);
        Assert.Equal(CCD.CCDResult.Success, result);
        Assert.True(Vector3.Distance(target, bones[2].position) < 0.1f);

        // The component steps once per NextStep, bone by bone toward the root.
        List<Transform> arm = Chain();
        // The whole arm is shifted 10 along x, so its target is shifted too.
        arm[0].position = new Vector3(10, 0, 0);
        InverseKinematics ik = Dormant("Arm", typeof(InverseKinematics)).GetComponent<InverseKinematics>();
        ik.Bones = arm;
        ik.Target = Make("Target").transform;
        ik.Target.position = target + new Vector3(10, 0, 0);
        ik.gameObject.SetActive(true);
        Engine.Step();
        // Without NextStep the component leaves the arm where it was built.
        Assert.Equal(new Vector3(10, 0, 2), arm[2].position);
        for (int i = 0; i < 40; i++)
        {
            ik.NextStep = true;
            Engine.Step();
        }
        Assert.True(Vector3.Distance(ik.Target.position, arm[2].position) < 0.1f);
        // A bone that cannot turn (its tip already points at the target) hands the next step on.
        arm[0].localRotation = Quaternion.identity;
        arm[1].localRotation = Quaternion.AngleAxis(90, Vector3.up);
        ik.Target.position = new Vector3(11.5f, 0f, 1f);
        for (int i = 0; i < 40; i++)
        {
            ik.NextStep = true;
            Engine.Step();
        }
        Assert.True(Vector3.Distance(ik.Target.position, arm[2].position) < 0.1f);

        // A constrained root (under its body) swings at most its limit about its green axis.
        List<Transform> stiff = Chain();
        // The constrained root is put under a parent body; both of its axes are limited to ±10
        // degrees.
        stiff[0].SetParent(Make("Body").transform, false);
        IKConstraint limit = stiff[0].gameObject.AddComponent<IKConstraint>();
        limit.GreenRotationMin = -10;
        limit.GreenRotationMax = 10;
        limit.RedRotationMin = -10;
        limit.RedRotationMax = 10;
        Dictionary<Transform, IKConstraint> constraints = new Dictionary<Transform, IKConstraint> { { stiff[0], limit } };
        for (int i = 0; i < 10; i++)
            result = CCD.IterateStep(stiff, constraints, new Vector3(2f, 0f, 0f), 0);
        // The target along +x is 90 degrees off the chain. The tip's angle from +z, taken by acos
        // of its normalized z, ends between 5 and 10.5 degrees.
        Assert.InRange(Mathf.Acos(stiff[2].position.normalized.z) * Mathf.Rad2Deg, 5f, 10.5f);
        // Swung aside to its limit, it still lifts toward a target above, as far as its red limit.
        for (int i = 0; i < 10; i++)
            CCD.IterateStep(stiff, constraints, new Vector3(2f, 1f, 0f), 0);
        // A 10-degree red limit can lift a tip 2 away at most 2·sin(10°), about 0.35, hence the
        // 0.36 bound.
        Assert.InRange(stiff[2].position.y, 0.2f, 0.36f);

        // A turn inside limits of 0..10 is kept whole, about green and about red.
        IKConstraint rest = Chain()[1].gameObject.AddComponent<IKConstraint>();
        // Only the maxima are set; the minima keep their defaults.
        rest.GreenRotationMax = rest.RedRotationMax = 10;
        foreach (Vector3 axis in new[] { Vector3.up, Vector3.right })
            Assert.Equal(Quaternion.AngleAxis(5, axis), rest.ApplyConstraint(Quaternion.AngleAxis(5, axis)));
    }

    [Fact]
    public void SpritesAndClipsAreFoundByName()
    {
        Assert.NotNull(SlimeTools.Atlas.GetSprite("Items", "Blobsy"));
        Assert.Equal("ClearBlob", SlimeTools.Atlas.GetSprite("UILayout", "ClearBlob").name);
        // Two lookups return the same atlas instance.
        Assert.Same(SlimeTools.Atlas.GetAtlas("Items"), SlimeTools.Atlas.GetAtlas("Items"));
        Assert.Null(SlimeTools.Atlas.GetSprite("Items", "Nope"));
        Assert.Null(SlimeTools.Atlas.GetAtlas("Nope"));
        Assert.Null(SlimeTools.Atlas.GetAtlas("Items").GetIcon(null));

        // A breed's clips: copies of the Resources clips, loaded once.
        AnimationClipManager clips = new AnimationClipManager();
        AnimationClip jump = clips.GetClipForDog("Default", "Jump");
        Assert.Equal("Jump", jump.name);
        // The clip is a copy, not the Resources asset itself, and a second request returns that
        // same copy.
        Assert.NotSame(Resources.Load("Dogs/Animations/Default/Jump"), jump);
        Assert.Same(jump, clips.GetClipForDog("Default", "Jump"));
        Assert.Null(clips.GetClipForDog("Default", "Nope"));
        // An unknown clip or an unknown breed gives null.
        Assert.Null(clips.GetClipForDog("Nope", "Jump"));

        // Sequence: each clip after the one before, at its own speed.
        AnimationClip[] queue = { new AnimationClip { name = "A" }, new AnimationClip { name = "B" }, new AnimationClip { name = "C" } };
        GameObject actor = Make("Actor");
        actor.SetActive(false);
        Animation animation = actor.AddComponent<Animation>();
        // The three clips go into Animation's non-public animations field by reflection before the
        // object is activated.
        typeof(Animation).GetField("animations", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(animation, new List<AnimationClip>(queue));
        SequenceAnimator sequence = actor.AddComponent<SequenceAnimator>();
        sequence._AnimationQueue = new List<AnimationClip>(queue);
        // Only A and B get speeds, 1 and 2.
        sequence._AnimationSpeed = new List<float> { 1f, 2f };
        actor.SetActive(true);
        Do("wait 0.5");
        // A plays at 0.5 seconds, B at 1.2 and C at 1.7.
        Assert.True(animation.IsPlaying("A"));
        Do("wait 0.7");
        Assert.True(animation.IsPlaying("B"));
        Do("wait 0.5");
        Assert.True(animation.IsPlaying("C"));
        // Stopped and started again, it plays the sequence from the first clip.
        actor.SetActive(false);
        actor.SetActive(true);
        // After deactivation and reactivation, 1.2 seconds finds B again, the same timing as the
        // first run.
        Do("wait 1.2");
        Assert.True(animation.IsPlaying("B"));

        GameObject idle = Make("Idle");
        idle.SetActive(false);
        idle.AddComponent<Animation>();
        idle.AddComponent<SequenceAnimator>()._AnimationQueue = new List<AnimationClip>();
        idle.SetActive(true);
        Engine.Step();
        // An empty queue starts no clip.
        Assert.False(idle.GetComponent<Animation>().isPlaying);
    }

    [Fact]
    public void FieldObjectsMoveExplodeSpawnAndPlay()
    {
        SpawnPool field = PoolManager.Pools.Create("FieldObjects");
        GameObject target = Dormant("Target");
        // Registering the dormant Target as a prefab pool lets the spawner spawn it by name.
        field._perPrefabPoolOptions.Add(new PrefabPool(target.transform));

        // Spawner: still until activated, moves for its alive time, then explodes and spawns.
        Transform spawned = field.Spawn(Dormant("Spawner", typeof(Animator), typeof(SpawnerEntity)), Vector3.zero, Quaternion.identity);
        SpawnerEntity spawner = spawned.GetComponent<SpawnerEntity>();
        spawner.MovementDirection = Vector3.right;
        spawner.AliveTimeMs = 500;
        spawner.SpawningPool = "FieldObjects";
        spawner.SpawningPrefab = "Target";
        GameObject hatched = null;
        spawner.OnTargetSpawnedEvent = go => hatched = go;
        Engine.Step();
        // Until Activate, a frame leaves the spawner where it was spawned.
        Assert.Equal(Vector3.zero, spawned.position);
        spawner.Activate();
        Do("wait 0.25");
        // About 0.5 after 0.25 seconds is 2 units a second. After 0.75 seconds it has stopped near
        // 1, that is 2 × 0.5 s of alive time, and Explode is set.
        Assert.InRange(spawned.position.x, 0.45f, 0.55f);
        Do("wait 0.5");
        Assert.InRange(spawned.position.x, 0.95f, 1.05f);
        Assert.True(spawned.GetComponent<Animator>().GetBool(Animator.StringToHash("Explode")));
        // The spawn animation event places the Target clone at the spawner and reports it through
        // OnTargetSpawnedEvent.
        spawned.gameObject.SendMessage("SpawnAnimationTrigger");
        Assert.Equal("Target(Clone)", hatched.name);
        Assert.Equal(spawned.position, hatched.transform.position);
        // The end event despawns the spawner and resets AliveTimeMs to 0.
        spawned.gameObject.SendMessage("AnimationEndTrigger");
        Assert.False(spawned.gameObject.activeSelf);
        Assert.Equal(0, spawner.AliveTimeMs);

        // Bomb: explodes on the next frame, despawns once back in its pre-spawn state.
        Transform bomb = field.Spawn(Dormant("Bomb", typeof(Animator), typeof(Collider2D), typeof(BombTrigger)), Vector3.zero, Quaternion.identity);
        bomb.GetComponent<BombTrigger>().Explode();
        // IsExploding is set at once; the collider and the Explode flag change only on the next
        // frame.
        Assert.True(bomb.GetComponent<BombTrigger>().IsExploding);
        Engine.Step();
        Assert.False(bomb.GetComponent<Collider2D>().enabled);
        Assert.True(bomb.GetComponent<Animator>().GetBool(Animator.StringToHash("Explode")));
        // OnExplodeFinished alone does not despawn the bomb. Once the animator is in BombPreSpawn,
        // the next frame despawns it.
        bomb.GetComponent<BombTrigger>().OnExplodeFinished();
        Engine.Step();
        Assert.True(bomb.gameObject.activeSelf);
        bomb.GetComponent<Animator>().Play("BombPreSpawn", 0);
        Engine.Step();
        Assert.False(bomb.gameObject.activeSelf);

        // A hard hit plays one of the sounds at the object; a soft one does not.
        BoxCollider wall = Make<BoxCollider>("Wall");
        wall.transform.position = new Vector3(3, 0, 0);
        // The wall is 20 long in z, so it spans the paths of both spheres, at z = 0 and z = 5.
        wall.size = new Vector3(1, 1, 20);
        Rigidbody hard = Make<Rigidbody>("Hard");
        hard.gameObject.AddComponent<SphereCollider>();
        hard.gameObject.AddComponent<PlaySoundOnCollision>()._soundEffects = new List<SoundData> { new SoundData { SoundCategory = "Enemy", SoundID = "Death" } };
        hard.velocity = new Vector3(10, 0, 0);
        // The copy carries the same sound list. Only its speed, 4 against 10, and its lane differ.
        Rigidbody soft = UnityEngine.Object.Instantiate(hard.gameObject).GetComponent<Rigidbody>();
        soft.velocity = new Vector3(4, 0, 0);
        soft.transform.position = new Vector3(0, 0, 5);
        Do("wait 0.5");
        Assert.Equal("Death", SourceOn(hard.gameObject).clip.name);
        Assert.Null(SourceOn(soft.gameObject));

        // Velocity cap, keeping the direction.
        Rigidbody fast = Make<LimitRigidbodyVelocity>("Fast").gameObject.AddComponent<Rigidbody>();
        fast.GetComponent<LimitRigidbodyVelocity>()._MaxVelocity = 10;
        fast.velocity = new Vector3(30, 0, 40);
        Engine.Step();
        // (30, 0, 40) has magnitude 50. Scaled to 10 it becomes (6, 0, 8), the same direction.
        Assert.Equal(new Vector3(6, 0, 8), fast.velocity);

        // Chasers head for the live player and away from a dead one, in the game scene as the host builds it.
        GameScene.Build();
        Engine.Step();
        PlayerBehavior player = GameSession.Current.Player;
        // The chaser spawns 10 to the player's +x side and within 0.2 seconds is moving in -x.
        EnemyBehavior chaser = SlimeTools.IM.SpawnEnemy(SlimeTools.DataTool["EnemyData", "Enemy"], new Vector3(10, 0, 0));
        Do("wait 0.2");
        Assert.True(chaser.RB.velocity.x < -1f);
        // Taking the player's whole health kills it, and the chaser's x velocity turns positive.
        player.ReduceHP(player.Health);
        Do("wait 0.2");
        Assert.True(chaser.RB.velocity.x > 1f);
    }

    [Fact]
    public void WavesRepeatForASeedAndFollowTheRules()
    {
        // Two generators seeded alike must match wave for wave. The third only has to differ at
        // least once in 40 generations.
        WaveGenerator first = new WaveGenerator(), second = new WaveGenerator(), other = new WaveGenerator();
        first.SeedMersenneTwister(42);
        second.SeedMersenneTwister(42);
        other.SeedMersenneTwister(7);
        // The first generation, counted from 1, in which each enemy may appear.
        Dictionary<string, uint> firstWave = new Dictionary<string, uint> { { "Enemy", 1 }, { "GreenEnemy", 3 }, { "RedEnemy", 5 }, { "KingGreen", 9 }, { "Enemy2", 12 } };
        bool differs = false;
        for (uint g = 0; g < 40; g++)
        {
            List<WaveData> wave = first.GenerateWave(g);
            Assert.Equal(wave, second.GenerateWave(g));
            differs |= !wave.SequenceEqual(other.GenerateWave(g));
            Assert.NotEmpty(wave);
            foreach (WaveData d in wave)
            {
                Assert.True(firstWave[d.EnemyID] <= g + 1, d.EnemyID + " in generation " + (g + 1));
                Assert.InRange(d.SpawnAngle, 0f, 360f);
                if (d.EnemyID == "KingGreen")
                {
                    Assert.True(d.isBoss && d.Distance == 25f && d.SpawnAngle == 0f);
                    // A KingGreen boss is level 0 before generation 10, then level 1.
                    Assert.Equal(Math.Min(1, (int)(g + 1) / 10), d.Level);
                    continue;
                }
                // Others gain a level every ten generations: generations 1–9 give 1, and 10–19
                // give 2.
                Assert.Equal(1 + (int)(g + 1) / 10, d.Level);
                if (d.EnemyID == "RedEnemy")
                {
                    Assert.InRange(d.Distance, 19f, 28f);
                    // A red enemy's CustomInt falls in 3–6 or 10–20; only a boss may take 30–50.
                    Assert.True(d.CustomInt >= 3 && d.CustomInt <= 6 || d.CustomInt >= 10 && d.CustomInt <= 20 || d.isBoss && d.CustomInt >= 30 && d.CustomInt <= 50);
                }
                else if (d.EnemyID == "GreenEnemy")
                    Assert.InRange(d.Distance, 18.5f, 21f);
                else
                    Assert.InRange(d.Distance, 18f, 40f);
            }
        }
        Assert.True(differs);
    }
}
