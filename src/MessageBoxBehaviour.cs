using UnityEngine;

/// <summary>
/// A message with an OK button, or a question with yes and no buttons. The buttons close it and
/// answer the callback.
/// </summary>
public class MessageBoxBehaviour : MonoBehaviour
{
    public enum MSGBOX_TYPE
    {
        OK,
        YES_NO
    }

    public enum MSGBOX_RESULT
    {
        CONFIRM,
        CANCEL,
        THIRD
    }

    // The message showing, null when the box is closed.
    public object CurrentItem;

    public GameObject GoPanel;
    public tk2dTextMesh LabelText;
    public tk2dTextMesh LabelButtonOk;
    public tk2dTextMesh LabelButtonYes;
    public tk2dTextMesh LabelButtonNo;
    public GameObject GoButtonOk;
    public GameObject GoButtonYes;
    public GameObject GoButtonNo;

    private System.Action<MSGBOX_RESULT> callback;

    public void Show(MSGBOX_TYPE type, string text, string button)
    {
        Show(type, text, button, "", "", null);
    }

    // There is no third button; "third" is kept for the callers' signature.
    public void Show(MSGBOX_TYPE type, string text, string yes, string no, string third, System.Action<MSGBOX_RESULT> callback)
    {
        this.callback = callback;
        CurrentItem = text;

        SetLabel(LabelText, text);
        bool isOk = type == MSGBOX_TYPE.OK;
        GoButtonOk.SetActive(isOk);
        GoButtonYes.SetActive(!isOk);
        GoButtonNo.SetActive(!isOk);
        if (isOk)
        {
            SetLabel(LabelButtonOk, yes);
        }
        else
        {
            SetLabel(LabelButtonYes, yes);
            SetLabel(LabelButtonNo, no);
        }
        GoPanel.SetActive(true);
    }

    public void ButtonOk()
    {
        Close(MSGBOX_RESULT.CONFIRM);
    }

    public void ButtonYes()
    {
        Close(MSGBOX_RESULT.CONFIRM);
    }

    public void ButtonNo()
    {
        Close(MSGBOX_RESULT.CANCEL);
    }

    private void Close(MSGBOX_RESULT result)
    {
        // Cleared before the answer, so the callback may open another box.
        System.Action<MSGBOX_RESULT> answer = callback;
        callback = null;
        CurrentItem = null;
        GoPanel.SetActive(false);
        if (answer != null)
            answer(result);
    }

    private static void SetLabel(tk2dTextMesh label, string text)
    {
        label.text = text ?? "";
        label.maxChars = label.text.Length;
        label.Commit();
    }
}
