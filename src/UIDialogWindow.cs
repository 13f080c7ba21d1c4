/*
 * A dialog panel that finds its header, description and confirm button by child name on Awake,
 * shows new text by activating its GameObject, and on confirm hides itself and then runs the
 * stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;

public class UIDialogWindow : MonoBehaviour
{

	Text _header;
    Text _description;
    Button _confirm;

    protected confirmDelegate _confirmCallBack = null;

	public delegate void confirmDelegate();

    // Use this for initialization
    void Awake()
    {

        _header = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Header");
        _description = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Description");
        _confirm = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "Confirm");

        if (_confirm)
        {
            _confirm.onClick.AddListener(OnConfirmPress);
        }
    }

	public void Show(){
		gameObject.SetActive (true);	
	}
    public void Show(string header, string description, confirmDelegate callBack = null)
    {
        this.Show();
        _header.text = header;
        _description.text = description;
        // A null callBack keeps the earlier callback, so confirming still runs it.
        if (callBack != null)
        {
            _confirmCallBack = callBack;
        }
        
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }




    private void OnConfirmPress()
    {
        // Hiding first means a callback that calls Show again leaves the dialog visible.
        Hide();
        if (_confirmCallBack != null)
        {
            _confirmCallBack();
        }
    }
}
