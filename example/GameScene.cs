// The game scene's root objects, built as the scene asset held them; the host registers Build under "GameScene".
using Backend;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game scene: only the objects the game's code finds or is given, with the children it
/// looks up. GameSession.Start spawns the player and the round from there.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        // SetDistance, RotateAround and LookAtTarget follow the player from behind, looking down.
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0f, 20f, -15f);
        camera.transform.localEulerAngles = new Vector3(53f, 0f, 0f);
        camera.AddComponent<Camera>();
        camera.AddComponent<PhysicsRaycaster>();
        camera.AddComponent<SetDistance>();
        camera.AddComponent<RotateAround>();
        camera.AddComponent<LookAtTarget>();

        new GameObject("EventSystem").AddComponent<EventSystem>();

        // The touch ground covers the whole play area, its top at height 0.
        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Touch");
        BoxCollider box = ground.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, -0.5f, 0f);
        box.size = new Vector3(200f, 1f, 200f);
        ground.AddComponent<OnSceneTouchBehavior>();

        // The HUD: its first child is the parent of the results window.
        GameObject ui = new GameObject("GameScreenUI");
        ui.AddComponent<Canvas>();
        Child(ui, "Windows");
        Child(ui, "BlobCount").AddComponent<Text>();
        Child(ui, "Difficulty").AddComponent<Text>();
        Child(ui, "PowerSlider").AddComponent<Slider>();
        Child(ui, "WeaponSlider").AddComponent<Slider>();
        Child(ui, "MassSlider").AddComponent<Slider>();
        GameObject weaponChange = Child(ui, "WeaponChange");
        weaponChange.AddComponent<Button>();
        Child(weaponChange, "WeaponIcon").AddComponent<Image>();
        Child(ui, "BackButton").AddComponent<Button>();
        ui.AddComponent<GameScreenUI>().music = (AudioClip)Resources.Load("Music/GameMusic");

        // ScorePopUp reads its CanvasGroup and Text when it wakes.
        GameObject popUp = new GameObject("ScorePopUp");
        popUp.AddComponent<CanvasGroup>().alpha = 0f;
        Child(popUp, "PopUpText").AddComponent<Text>();
        popUp.AddComponent<ScorePopUp>();

        GameObject session = new GameObject("GameSession");
        session.AddComponent<DataTransfer>();
        session.AddComponent<InputHandler>();
        session.AddComponent<GameSession>();
    }

    /// <summary>A new object under parent.</summary>
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
