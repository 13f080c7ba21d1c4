/*
 * Runs a text-entry window. Awake caches the alphanumeric input field, the header and the buttons;
 * ShowDialog fills them and stores a callback; OK or Cancel reports true or false before closing.
 * Callers read the typed text through InputText. InputColor tints the text until the next OnChange
 * resets it to white.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraRix.UI;
using BranoRix.Utilities;

public class InputWindow : MonoBehaviour {
	InputField _inputField;
	Text _header;
	WindowBase _wb;
    Button cancel;
    Button exit;
	
	CallbackDelegate _d;
    bool colorChanged = false;
	
	public WindowBase window { get { return _wb; } }
	public string InputText { get { return _inputField.text; } }
	
	void Awake () {
		_inputField = FindUtilities.SearchHierarchyForComponent<InputField>(transform,"InputBox");
        _inputField.contentType = InputField.ContentType.Alphanumeric;
		_header = FindUtilities.SearchHierarchyForComponent<Text>(transform,"Header");
		_wb = GetComponent<WindowBase>();
		Button okB = FindUtilities.SearchHierarchyForComponent<Button>(transform, "OKButton");
        okB.onClick.AddListener(Confirm);
        cancel = FindUtilities.SearchHierarchyForComponent<Button>(transform, "CancelButton");
        cancel.onClick.AddListener(Cancel);
        exit = FindUtilities.SearchHierarchyForComponent<Button>(transform, "ExitButton");
        // The exit button only closes the window and never invokes the callback.
        exit.onClick.AddListener(_wb.Close);
	}
	
	public void ShowDialog(string header, string defaultText, CallbackDelegate d, bool allowCancel = true){
        // With allowCancel false, both cancel and exit are hidden, leaving OK as the only way out.
        cancel.gameObject.SetActive(allowCancel);
        exit.gameObject.SetActive(allowCancel);
		_inputField.text = defaultText;
		_header.text = header;
		_d = d;
		_wb.Open();
	}
    public void InputColor(Color color)
    {
        colorChanged = true;
        _inputField.textComponent.color = color;
    }
	
	/// <summary>
	/// This overload keeps the input text and the cancel and exit visibility left by earlier calls.
	/// </summary>
	public void ShowDialog(string header, CallbackDelegate d){
		_header.text = header;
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
	
    public void OnChange()
    {
        if(colorChanged)
        {
            _inputField.textComponent.color = Color.white;
            colorChanged = false;
        }

    }

	public void OnEndEdit(){
	}
	public delegate void CallbackDelegate(bool val);
}
