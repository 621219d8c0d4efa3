using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu button (on the same object as its Button) that opens the game-services menu; the menus
/// ask it whether that menu is open and close it on Escape.
/// </summary>
public class GameServiceButton : MonoBehaviour
{
    //Privates -----------------------------------------------------------------------------------
    ApplicationController               m_controller;
    GameServiceMenu                     m_menu;
    //Privates -----------------------------------------------------------------------------------





    //Properties ---------------------------------------------------------------------------------
    public bool menuOpen
    {
        get { return m_menu != null; }
    }
    //Properties ---------------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        GetComponent<Button>().onClick.AddListener(openGameServiceMenu);
    }

    public void closeGameServiceMenu()
    {
        m_menu.removeCloseAction(closeGameServiceMenu);
        m_controller.viewController.close(ViewDefinition.GAME_SERVICE_MENU);
        m_menu = null;
    }
    //Implemented Functions ----------------------------------------------------------------------





    //Helper Functions ---------------------------------------------------------------------------
    void openGameServiceMenu()
    {
        m_menu = m_controller.viewController.open(ViewDefinition.GAME_SERVICE_MENU) as GameServiceMenu;
        m_menu.addCloseAction(closeGameServiceMenu);
    }
    //Helper Functions ---------------------------------------------------------------------------
}
