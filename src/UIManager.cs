/*
 * Keeps a registry of UI windows loaded as prefabs from Resources under "UI/". Each window is
 * keyed by name in a dictionary and also kept in a list, in creation order, for the bulk open and
 * close loops. InstantiateWindow must be called for a name before Open, Close, Toggle or GetWindow
 * can reach it; unknown names are logged and ignored. RemoveWindow drops the entry from both
 * collections and destroys its object, keeping the two in step.
 */
using UnityEngine;
using System.Collections.Generic;
using RalraRix.UI;

public class UIManager : MonoBehaviour {

    private Dictionary<string, WindowBase> _windowDic = new Dictionary<string, WindowBase>();

    private List<WindowBase> _windowList = new List<WindowBase>();

    public Dictionary<string, WindowBase> WindowDic
    {
        get
        {
            return _windowDic;
        }
    }

    public List<WindowBase> WindowList
    {
        get
        {
            return _windowList;
        }
    }
    /// <summary>
    /// A name that is already registered is logged and skipped, so a second call never creates a
    /// duplicate.
    /// </summary>
    public void InstantiateWindow(string windowName)
    {
        if(_windowDic.ContainsKey(windowName))
        {
            Logger.Log(Logger.Channel.Bratenor,  windowName + "already added");
            return;
        }

        GameObject go = (GameObject)Resources.Load("UI/" + windowName);

        if (go)
        {
            go = Instantiate(go);
        }

        if (go == null)
        {
            Logger.LogError(Logger.Channel.Bratenor,  "Window '" + windowName + "' could not be instantiated");
            return;
        }


		// Windows are parented under the manager's first child, which must exist. Passing false
		// for worldPositionStays keeps the prefab's local layout.
		go.transform.SetParent(transform.GetChild(0), false);
        // The WindowBase found on the new object's root is what gets registered under the name.
        WindowBase w = go.GetComponent<WindowBase>();

        _windowDic.Add(windowName, w);
        _windowList.Add(w);

    }

    public void RemoveWindow (string windowName)
    {
        if (_windowDic.ContainsKey(windowName))
        {
            WindowBase w = _windowDic[windowName];

            _windowDic.Remove(windowName);
            _windowList.Remove(w);

            Destroy(w.gameObject);
        }
    }

    /// <summary>
    /// Looks up the registered window and returns its component of type T, or default(T) when the
    /// name is unknown or no such component is found.
    /// </summary>
    public  T GetWindow<T>(string windowName) 
    {

        if (_windowDic.ContainsKey(windowName))
        {
            WindowBase w = _windowDic[windowName];
            T c = w.GetComponent<T>();

            if(c!=null)
                return c;
            else
                return default(T);
        }
        else
        {
            return default(T);
        }
    }

    /// <summary>
    /// Open and Close act only when the window's state differs, so repeated calls do nothing.
    /// ToggleWindow below forwards unconditionally.
    /// </summary>
    public void OpenWindow(string windowName)
    {
        if (_windowDic.ContainsKey(windowName))
        {
            if (_windowDic[windowName].IsOpen != true)
                _windowDic[windowName].Open();
        }
        else Logger.Log(Logger.Channel.Bratenor,  "No window of name: [ " + windowName + " ]");
    }

    public void CloseWindow(string windowName)
    {
        if (_windowDic.ContainsKey(windowName) )
        {
            if (_windowDic[windowName].IsOpen == true)
            _windowDic[windowName].Close();
        }
        else
            Logger.Log(Logger.Channel.Bratenor,  "No window of name: [ " + windowName + " ]"); 
    }

    public void ToggleWindow(string windowName)
    {      
        if (_windowDic.ContainsKey(windowName))
        {            
            _windowDic[windowName].Toggle();
        }
        else
            Logger.Log(Logger.Channel.Bratenor,  "No window of name: [ " + windowName + " ]");       
    }

    public void CloseAllWindows()
    {
        for (int i = 0; i<_windowList.Count; i++)
        {
            if (_windowList[i].IsOpen == true)
                _windowList[i].Close();
        }
    }

    public void OpenAllWindows()
    {
        for (int i = 0; i < _windowList.Count; i++)
        {
            if (_windowList[i].IsOpen != true)
                _windowList[i].Open();
        }
    }

    /// <summary>
    /// Registers the shared dialogs by prefab name; InstantiateWindow skips any name that is
    /// already present.
    /// </summary>
    public void AddGenericWindows()
    {

        InstantiateWindow("SettingsWindowMinimal");
        InstantiateWindow("ConfirmDialog");
        InstantiateWindow("NoticeDialog");
        InstantiateWindow("InputWindow");
        InstantiateWindow("RewardPopUp");
    }

}
