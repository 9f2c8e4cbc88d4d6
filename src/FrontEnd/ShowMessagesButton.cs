/*
 * Keeps a messages button in step with the message store and shows the stored messages one after
 * another in a dialog. Update refreshes the count label and button enabled state only when the
 * message count or the last added message id changes. A click opens the last added message. Its
 * continue callback reopens the next one while any remain, so a single click walks through the
 * whole queue.
 */
using UnityEngine;

class ShowMessagesButton : MonoBehaviour
{
    private UILabel m_label;
    private int m_numAddedMessages;
    /// <summary>
    /// Starts at -1 so the first Update always refreshes the button.
    /// </summary>
    private int m_lastMessagesID = -1;

    void OnEnable()
    {
        // The label is looked up on each enable, so Update depends on OnEnable having run.
        m_label = gameObject.GetComponentInChildren<UILabel>();
    }

    void Update()
    {
        MessageData mdc = MessageData.Instance();
        if (m_lastMessagesID != mdc.GetLastAddedMessageID() || m_numAddedMessages != mdc.GetNumMessages())
        {
            m_numAddedMessages = mdc.GetNumMessages();
            m_lastMessagesID = mdc.GetLastAddedMessageID();
            NGUIUtils.ActivateButton(transform, mdc.GetNumMessages() > 0);
            m_label.text = string.Empty + mdc.GetNumMessages();
        }
    }

    void OnClick()
    {
        ShowNextMessage();
    }

    /// <summary>
    /// Chained from the dialog. The chain ends once the store reports no messages left.
    /// </summary>
    void OnContinueClicked()
    {
        if (MessageData.Instance().GetNumMessages() > 0)
        {
            ShowNextMessage();
        }
    }

    void ShowNextMessage()
    {
        MessageData mdc = MessageData.Instance();
        MessageData.Message message = mdc.GetLastAddedMessage();

        // The dialog button reads "Next" when more than one message is stored and "Continue" for
        // the last one.
        if (mdc.GetNumMessages() > 1)
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                DialogManager.Instance().ShowContinue(message.m_message, Localization.instance.Get("TEXT_Action_Next"),
                                                      OnContinueClicked);
            }
            else
            {
                DialogManager.Instance().ShowContinue(message.m_message, "Next", OnContinueClicked);
            }
        }
        else
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                DialogManager.Instance().ShowContinue(message.m_message, Localization.instance.Get("TEXT_Action_Continue"),
                                                      OnContinueClicked);
            }
            else
            {
                DialogManager.Instance().ShowContinue(message.m_message, "Continue",OnContinueClicked);
            }
        }

        // Marked read only after the dialog is opened, so the message shown is the one that was
        // last added when the click happened.
        mdc.SetLastMessageRead();
    }
}
