/*
 * Turns a UI element into an input key that forwards a string to KeyManager.HandleButtonClick.
 * Start takes the string from the child label, or from the object name when there is no label or
 * Button or when passButtonName is set. Keyboard keys register with KeyManager so it can enable or
 * disable them, and they fire on pointer down. Other keys with a Button fire on click, unless
 * processOnKeyDown moves them to pointer down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Key : MonoBehaviour, IPointerDownHandler {
    //___    _   ___  ___  _____ ___  ___     ___ _____ _  _ _____
    //|  /\  | \ |   /   |    |   |  |  \    |__    |   | \ |   |
    //| /  \ |  \|  /__  |    |   |  |_ /    |      |   |  \|   |
    //Component References
    public Text keyText;
    //____   ___  ___    _    _____ ___  ___    __  ___  _  _____ ___  _  _____
    //|___| |___| |       |      |  |___ |__/  /__|   /  | |   |  |== /_\_   |
    //|     |   | |___ ./___    |  |___ |  \  \___/| /*\| |_|   |  |== /   \__|
    public string keyString = string.Empty;
    public bool passButtonName = false;
    Button button;
    public bool isKeyboardKey = false;
    public bool processOnKeyDown = false;

    void Start() {
        keyText = GetComponentInChildren<Text>();
        button = GetComponent<Button>();
        // Example: a key object with a Button and a child Text reading 'Q' gets keyString 'Q'; the
        // same object without a Button gets its object name.
        if (keyText != null && button != null && !passButtonName) {
            keyString = keyText.text;
        } else {
            keyString = name;
        }
        if (isKeyboardKey) {
            Singleton<KeyManager>.Instance.RegisterKey(this);
        } else if (!processOnKeyDown && button != null) {
            button.onClick.AddListener(() => Clicker(keyString));
        }
    }
    public void OnPointerDown(PointerEventData eventData) {
        if (isKeyboardKey || processOnKeyDown) {
            Clicker(keyString);
        }
    }

    public void Clicker(string text) {
        // Disabled keys still receive pointer down events, so this check is what blocks letters
        // ruled out by EnableKeysByTargetText. A key without a Button is never disabled.
        if (button != null && !button.interactable) {
            return;
        }
        // When passButtonName is set, the object name replaces whatever string the caller passed.
        if (passButtonName) {
            text = this.name;
        }
        if (Singleton<GameManager>.Instance.doDebugLogs) {
            Debug.Log("Clicker string " + text);
        }
        Singleton<KeyManager>.Instance.HandleButtonClick(text);
    }
    public void EnableButton(bool bEnable) {
        if (button) {
            button.interactable = bEnable;
        }
    }
}
