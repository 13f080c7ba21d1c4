/*
 * Shows a header and message in its window, and when OK is pressed calls the latest non-null
 * callback before closing. The Header, Message and OKButton children are found by name once in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using BranoRix.Utilities;
using RalraRix.UI;

///-----------------------------------------------------------------------------------------------------
///NoticeDialog -- shows a message with an OK button
///-----------------------------------------------------------------------------------------------------
public class NoticeDialog : MonoBehaviour
{
  public delegate void CallbackDelegate();
  //private
  Text _header;
  Text _message;
  WindowBase _wb;
  CallbackDelegate _d;

  private void Awake()
  {
    _header = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Header");
    _message = FindUtilities.SearchHierarchyForComponent<Text>(this.transform, "Message");
    _wb = GetComponent<WindowBase>();

    var btn = FindUtilities.SearchHierarchyForComponent<Button>(this.transform, "OKButton");
    btn.onClick.AddListener(() => Confirm());
  }

  public void ShowDialog(string header, string message , CallbackDelegate d)
  {
    _header.text = header;
    _message.text = message;
    // Replaces any earlier callback, so only the latest caller is notified.
    _d = d;
    _wb.Open();
  }

  public void Confirm()
  {
    if(_d !=null)
      _d();
    _wb.Close();
  }

}
