using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after the last level; its exit button leads back to the main menu.
/// </summary>
public class EndGameView : View
{
    //Serialized Fields --------------------------------------------------------------------------
    [SerializeField]
    private Button                    m_exitButton;

    event System.Action               m_exitAction = () => { };
    //Serialized Fields --------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    public override void open()
    {
        base.open();

        m_exitButton.onClick.AddListener(onExitButton);
    }

    public override void close()
    {
        m_exitButton.onClick.RemoveListener(onExitButton);

        base.close();
    }
    //Implemented Functions ----------------------------------------------------------------------





    //Other Functions ----------------------------------------------------------------------------
    public void addExitAction(System.Action p_exitAction)
    {
        m_exitAction += p_exitAction;
    }

    public void removeExitAction(System.Action p_exitAction)
    {
        m_exitAction -= p_exitAction;
    }

    void onExitButton()
    {
        m_exitAction();
    }
    //Other Functions ----------------------------------------------------------------------------
}
