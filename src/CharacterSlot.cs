/*
 * A character-selection slot: SetCharacter fills name, ID, icon and costs from a property map and
 * marks the slot locked unless the game manager's unlocks contain its ID. OnPress selects an
 * unlocked character and asks the parent widget to refresh. For a locked one it shows a confirm
 * dialog, and a yes answer runs Purchase. SetCharacter must run before OnPress, since it finds the
 * images and sets ID.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraRix;
using RalraRix.Data;
using BranoRix.Utilities;
using Backend;

public class CharacterSlot : MonoBehaviour 
{
	Image _charIcon;
	Image _lockImage;
	bool _locked = true;
	public bool Locked
	{ 
		get { return _locked; }
		// Keeps the lock overlay in step with the flag; before SetCharacter finds the overlay,
		// only the flag changes.
		private set 
		{
			_locked = value;
			if (_lockImage != null) _lockImage.gameObject.SetActive(value);
		} 
	}
    PropertyMap characterData;
    public CharacterSelectionWidget parent;
    public bool isPremium { get; private set; }
    public int IngameCost { get; private set; }
    public float PremiumCost { get; private set; }
    public string IconID { get; set; }
    public string CharacterName { get; private set; }
    public string ID { get; private set; }
    private DataTransfer db;
    private void Awake()
    {
        db = FindObjectOfType<DataTransfer>();
    }
    public void SetCharacter(PropertyMap map)
	{
		characterData = map;
		
		// Both images are found by child name under this slot's transform.
		_charIcon = FindUtilities.SearchHierarchyForComponent<Image>(transform, "Icon");
		_lockImage = FindUtilities.SearchHierarchyForComponent<Image>(transform, "Locked");

		CharacterName = characterData.GetProperty<string>("Name");
        ID = characterData.GetProperty<string>("ID");
		// Only the presence of the key counts as unlocked; its stored value is not read.
		if(SlimeTools.GM.Unlocks.fields.ContainsKey(ID))
		{
			Locked = false;
			_lockImage.gameObject.SetActive(false);
		}
		else
		{
			Locked = true;
		}
		IconID = map.GetProperty<string>("Icon");
		// A null or empty icon ID leaves the current sprite unchanged.
		if(IconID != null && IconID != string.Empty) _charIcon.sprite = SlimeTools.Atlas.GetSprite("Items", IconID);

		isPremium = characterData.GetProperty<bool>("Premium");
		PremiumCost = characterData.GetProperty<float>("PremiumCost");
		IngameCost = characterData.GetProperty<int>("IngameCost");
	}
    private ConfirmDialog confirm;
    public void OnPress()
    {
        if(Locked)
        {
            // Fetched once and cached; if no dialog is found, the press does nothing.
            if (confirm == null) confirm = SlimeTools.UI.GetWindow<ConfirmDialog>("ConfirmDialog");

            string msg = string.Empty;
            // Premium characters show the premium cost, others the in-game cost, e.g. "Buy X for
            // 500".
            if (isPremium) msg = "Buy " + CharacterName + " for " + PremiumCost;
            else msg = "Buy " + CharacterName + " for " + IngameCost;
            if (confirm)
            {
                db.LogEvent(msg);
                confirm.ShowDialog("Buy Character", msg, value =>
                {
                    if (value) Purchase();
                });
            }
        }
        else
        {
            SlimeTools.GM.SetCharacter(ID);
            if (parent != null) parent.UpdateIndex();
        }
    }
    private void Purchase()
    {
        // A false result takes the not-enough-funds branch and leaves the slot locked.
        if(SlimeTools.GM.ConsumeBlobsies(IngameCost))
        {
            var giftMenu = SlimeTools.UI.GetWindow<RewardPopUp>("RewardPopUp");
            giftMenu.ShowItemPopUp(this.CharacterName, IconID);

            SlimeTools.GM.Unlocks[ID] = true;
            SlimeTools.GM.SetCharacter(ID);
            SlimeTools.PlayerData.Save();
            db.LogEvent("CB PURCHASE: " + CharacterName);
            db.LogItem(CharacterName);
            if (parent != null) parent.UpdateIndex();
            // Also hides the lock overlay through the setter.
            Locked = false;
        }
        else
        {
            db.LogEvent("NOT ENOUGH CB");
            NoticeDialog NC = SlimeTools.UI.GetWindow<NoticeDialog>("NoticeDialog");
            NC.ShowDialog("Oh No!", "Not enough Blobs", () => { });
        }
    }
}
