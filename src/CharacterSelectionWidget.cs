using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;

/// <summary>
/// The character selector: one CharacterSlot per row of the "Characters" table, copied from the
/// "SlotTemplate" child, and the 3D preview kept on the selected character.
/// </summary>
public class CharacterSelectionWidget : MonoBehaviour
{
    private List<CharacterSlot> _slots = new List<CharacterSlot>();

    void Awake()
    {
        CharacterSlot template = FindUtilities.SearchHierarchyForComponent<CharacterSlot>(transform, "SlotTemplate");
        template.gameObject.SetActive(false);
        foreach (var row in SlimeTools.DataTool["Characters"].Data.Values)
        {
            GameObject slotObj = Instantiate(template.gameObject);
            slotObj.transform.SetParent(template.transform.parent, false);
            slotObj.SetActive(true);
            CharacterSlot slot = slotObj.GetComponent<CharacterSlot>();
            slot.parent = this;
            slot.SetCharacter(row);
            slotObj.name = slot.ID;
            slotObj.GetComponent<Button>().onClick.AddListener(slot.OnPress);
            _slots.Add(slot);
        }
    }

    void OnEnable()
    {
        UpdateIndex();
    }

    /// <summary>
    /// Refreshes every slot's lock and icon and shows the selected character in the preview.
    /// </summary>
    public void UpdateIndex()
    {
        foreach (CharacterSlot slot in _slots)
            slot.SetCharacter(SlimeTools.DataTool["Characters", slot.ID]);
        CharacterChanger preview = FindObjectOfType<CharacterChanger>();
        if (preview)
            preview.SetCharacter(SlimeTools.GM.SelectedCharacter);
    }
}
