/*
 * A general popup with body text and optional close and confirm buttons, reporting presses through
 * the public closeAction and confirmAction events. open plays the in animation and rewires
 * whichever buttons exist. A press unwires both buttons before raising its event, so the
 * subscriber chooses between close and closeSilent. close passes base.closeImmediate to the out
 * animation, while closeSilent only deactivates the game object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Popup : View
{
    //Serialized Fields ---------------------------------------------------------------------------
    [SerializeField]
    private CanvasGroup               m_background;

    [SerializeField]
    private RectTransform             m_content;

    [SerializeField]
    private Text                      m_body;

    [SerializeField]
    private Button                    m_closeButton;

    [SerializeField]
    private Button                    m_confirmButton;

    /// <summary>
    /// Both public events start with an empty handler, so a press with no subscriber invokes them
    /// without failing.
    /// </summary>
    public event System.Action        closeAction   = () => { };
    public event System.Action        confirmAction = () => { };
    //Serialized Fields ---------------------------------------------------------------------------





    //Implemented Functions -----------------------------------------------------------------------
    public override void open()
    {
        doPopupInAnimation( m_content, 
                            m_content.GetComponent<CanvasGroup>(),
                            m_background);
        
        // Either button may be left unassigned; each is wired only if present. Listeners left by a
        // close without a button are removed first, so a reopen wires each button once.
        removeListeners();
        // Unity's bool conversion is false for an unassigned or destroyed button, so a missing one
        // is skipped.
        if(m_closeButton)
        {
            m_closeButton.onClick.AddListener(onCloseButton);
        }

        if(m_confirmButton)
        {
            m_confirmButton.onClick.AddListener(onConfirmButton);
        }
    }

    public override void close()
    {
        // The content must carry a CanvasGroup; it is looked up fresh on each call.
        doPopupOutAnimation(m_content,
                            m_content.GetComponent<CanvasGroup>(),
                            m_background,
                            base.closeImmediate);
    }

    public void closeSilent()
    {
        doPopupOutAnimation(m_content,
                            m_content.GetComponent<CanvasGroup>(),
                            m_background, () =>
                            {
                                // Only deactivates, so the same instance can be activated and
                                // opened again, as MainMenuView does.
                                gameObject.SetActive(false);
                            });
    }
    //Implemented Functions -----------------------------------------------------------------------





    //Other Functions -----------------------------------------------------------------------------
    public void setBody(string p_text)
    {
        m_body.text = p_text;
    }

    void onCloseButton()
    {
        // Unwiring before the event means a second click does nothing, and a handler that reopens
        // the popup starts with no listeners.
        removeListeners();
        closeAction();
    }

    void onConfirmButton()
    {
        removeListeners();
        confirmAction(); 
    }
    //Other Functions -----------------------------------------------------------------------------

    //Helper Functions ----------------------------------------------------------------------------
    void removeListeners()
    {
        // Removing a listener that is not present does nothing, so this can run on every open.
        if(m_closeButton)
        {
            m_closeButton.onClick.RemoveListener(onCloseButton);
        }

        if(m_confirmButton)
        {
            m_confirmButton.onClick.RemoveListener(onConfirmButton);
        }
    }
    //Helper Functions ----------------------------------------------------------------------------
}
