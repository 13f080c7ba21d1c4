/*
 * Shows a header and message in a window, keeps one caller callback, and on OK or Cancel invokes
 * it with true or false before closing. Awake must have cached the texts and wired both buttons
 * before ShowDialog is called.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraRix.UI;
using BranoRix.Utilities;

public class ConfirmDialog : MonoBehaviour {

	Text _header;
	Text _message;
	WindowBase _wb;
	/// <summary>
	/// Replaced on each ShowDialog call, so only the most recent caller is notified of the choice.
	/// </summary>
	CallbackDelegate _d;
	
	// Use this for initialization
	void Awake () {
		_header = FindUtilities.SearchHierarchyForComponent<Text>(transform,"Header");
		_message = FindUtilities.SearchHierarchyForComponent<Text>(transform,"Message");
		_wb = GetComponent<WindowBase>();
		Button okB = FindUtilities.SearchHierarchyForComponent<Button>(transform, "OKButton");
		okB.onClick.AddListener(Confirm);
		okB = FindUtilities.SearchHierarchyForComponent<Button>(transform, "CancelButton");
		okB.onClick.AddListener(Cancel);
	}
	
	public void ShowDialog(string header, string message, CallbackDelegate d){
		_header.text = header;
		_message.text = message;
		_d = d;
		_wb.Open();
	}
	
	public void Confirm(){
		if (_d != null)
			_d(true);
		_wb.Close();
	}
	
	public void Cancel(){
		if (_d != null)
			_d(false);
		_wb.Close();
	}

	public delegate void CallbackDelegate(bool value);
}
