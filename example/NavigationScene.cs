// The menu scene's root objects, built as the scene asset held them; the host registers Build under "NavigationScene".
using Backend;
using RalraRix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene: only the objects the menu's code finds or is given, with the children it
/// looks up. NavigationUI.Start makes the menu's windows from there.
/// </summary>
public static class NavigationScene
{
    public static void Build()
    {
        // The camera's two poses: 0 looks over the map, 1 at the character preview.
        Transform mapView = Pose("MapView", new Vector3(0f, 10f, -10f), new Vector3(45f, 0f, 0f));
        Transform characterView = Pose("CharacterView", new Vector3(0f, 1f, -4f), new Vector3(10f, 0f, 0f));
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = mapView.position;
        camera.transform.rotation = mapView.rotation;
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraTransition>().poses = new[] { mapView, characterView };

        // NavigationUI finds UnbiasedTime when it wakes, so it comes first.
        new GameObject("UnbiasedTime").AddComponent<UnbiasedTime>();
        new GameObject("DataTransfer").AddComponent<DataTransfer>();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // The 3D preview turns when dragged, so the drag needs a collider to hit.
        GameObject changer = new GameObject("CharacterChanger");
        changer.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
        changer.AddComponent<CharacterChanger>();

        // The menu: its first child is the window parent; the top bar and the sliding menu hold the buttons.
        GameObject menu = new GameObject("NavigationUI");
        menu.AddComponent<Canvas>();
        GameScene.Child(menu, "Windows");
        GameScene.Child(menu, "StaminaAmount").AddComponent<Text>();
        GameScene.Child(menu, "StaminaSlider").AddComponent<Slider>();
        GameScene.Child(menu, "BlobAmount").AddComponent<Text>();
        GameScene.Child(menu, "SettingsButton").AddComponent<Button>();
        GameObject adButton = GameScene.Child(menu, "AdButton");
        adButton.AddComponent<Button>();
        adButton.AddComponent<CanvasGroup>();
        GameScene.Child(menu, "PurchaseButton").AddComponent<Button>();
        GameObject slidingMenu = GameScene.Child(menu, "SlidingMenu");
        slidingMenu.AddComponent<WindowBase>();
        slidingMenu.AddComponent<Animator>();
        GameScene.Child(slidingMenu, "PlayButton").AddComponent<Button>();
        GameScene.Child(slidingMenu, "CharacterButton").AddComponent<Button>();
        GameScene.Child(slidingMenu, "LeaderBoardButton").AddComponent<Button>();
        menu.AddComponent<NavigationUI>().MenuMusic = (AudioClip)Resources.Load("Music/MenuMusic");
    }

    private static Transform Pose(string name, Vector3 position, Vector3 euler)
    {
        GameObject pose = new GameObject(name);
        pose.transform.localPosition = position;
        pose.transform.localEulerAngles = euler;
        return pose.transform;
    }
}
