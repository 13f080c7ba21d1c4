/*
 * Shows an earned item or reward in its window, and OK closes it. ShowItemPopUp looks the icon up
 * in the Items atlas and ShowRewardPopUp in UILayout. Both fall back to the Locked sprite from
 * Items when the lookup returns null. The Header label is found but neither method sets it.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;
using RalraRix.UI;

///-----------------------------------------------------------------------------------------------------
///RewardPopUp -- display item as earned.
///-----------------------------------------------------------------------------------------------------
public class RewardPopUp : MonoBehaviour
{

  //private
  Text _header;
  Text _itemName;
  Image _icon;
  WindowBase _wb;

  private void Awake()
  {
    _wb = GetComponent<WindowBase>();
    _header = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Header");
    _itemName = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "ItemNameLabel");
    _icon = FindUtilities.SearchHierarchyForComponent<Image>(this.transform, "Icon");
    var btn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "OKButton");
    btn.onClick.AddListener(() => _wb.Close());
  }

  public void ShowItemPopUp(string itemName, string IconID)
  {
    _itemName.text = itemName;
    var sprt = SlimeTools.Atlas.GetSprite("Items", IconID);
    if(sprt != null)
    {
      _icon.sprite = sprt;
    }
    else
    {
      _icon.sprite = SlimeTools.Atlas.GetSprite("Items", "Locked");
    }
    _wb.Open();
  }

  public void ShowRewardPopUp(string RewardDesc, string IconID = "")
  {
    _itemName.text = RewardDesc;
    // NavigationUI passes "ClearBlob" here for ad rewards.
    var sprt = SlimeTools.Atlas.GetSprite("UILayout", IconID);
    if(sprt != null)
    {
      _icon.sprite = sprt;
    }
    else
    {
      _icon.sprite = SlimeTools.Atlas.GetSprite("Items", "Locked");
    }
    _wb.Open();
  }

}
