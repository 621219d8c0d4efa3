using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On/off switch on a Button (same object): a press flips the value and hands the new value to
/// the actions. setIsOn only sets it.
/// </summary>
public class DownPressToggle : MonoBehaviour
{
    //Privates -----------------------------------------------------------------------------------
    bool                                m_isOn;

    event System.Action<bool>           m_onClickAction = (p_isOn) => { };
    //Privates -----------------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(onClick);
    }

    public void addOnClickAction(System.Action<bool> p_action)
    {
        m_onClickAction += p_action;
    }

    public void removeOnClickAction(System.Action<bool> p_action)
    {
        m_onClickAction -= p_action;
    }

    public void setIsOn(bool p_isOn)
    {
        m_isOn = p_isOn;
    }
    //Implemented Functions ----------------------------------------------------------------------





    //Helper Functions ---------------------------------------------------------------------------
    void onClick()
    {
        m_isOn = !m_isOn;
        m_onClickAction(m_isOn);
    }
    //Helper Functions ---------------------------------------------------------------------------
}
