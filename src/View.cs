using UnityEngine;
using DG.Tweening;

/// <summary>
/// Base of every screen. ViewController instantiates the prefab, calls initialize and then open.
/// The root object carries a CanvasGroup, which the default open and close fade.
/// </summary>
public class View : MonoBehaviour
{
    //Constants ----------------------------------------------------------------------------------
    public const float FADE_TIME  = 0.3f;
    public const float POPUP_TIME = 0.5f;
    //Constants ----------------------------------------------------------------------------------





    //Privates -----------------------------------------------------------------------------------
    protected ApplicationController     m_controller;
    //Privates -----------------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
    }

    public virtual void open()
    {
        CanvasGroup l_canvas = GetComponent<CanvasGroup>();
        l_canvas.alpha = 0.0f;
        l_canvas.DOFade(1.0f, FADE_TIME);
    }

    /// <summary>
    /// Fades out, then the view is gone. Input is blocked while it fades.
    /// </summary>
    public virtual void close()
    {
        CanvasGroup l_canvas = GetComponent<CanvasGroup>();
        l_canvas.interactable = false;
        l_canvas.blocksRaycasts = false;
        l_canvas.DOFade(0.0f, FADE_TIME).OnComplete(
        () =>
        {
            Destroy(gameObject);
        });
    }

    public virtual void closeImmediate()
    {
        Destroy(gameObject);
    }
    //Implemented Functions ----------------------------------------------------------------------





    //Popup Animations ---------------------------------------------------------------------------
    /// <summary>
    /// The content pops in from double size and zero alpha while the background fades in.
    /// </summary>
    protected void doPopupInAnimation(RectTransform p_content, CanvasGroup p_canvas, CanvasGroup p_background)
    {
        p_content.localScale = Vector3.one * 2.0f;
        p_canvas.alpha = 0.0f;
        p_canvas.interactable = true;
        p_canvas.blocksRaycasts = true;
        p_background.alpha = 0.0f;

        p_content.DOScale(1.0f, POPUP_TIME).SetEase(Ease.OutBack);
        p_canvas.DOFade(1.0f, POPUP_TIME);
        p_background.DOFade(1.0f, POPUP_TIME);
    }

    /// <summary>
    /// The reverse of doPopupInAnimation; p_onDone runs once the fade has ended.
    /// </summary>
    protected void doPopupOutAnimation(RectTransform p_content, CanvasGroup p_canvas, CanvasGroup p_background, System.Action p_onDone)
    {
        p_canvas.interactable = false;
        p_canvas.blocksRaycasts = false;

        p_content.DOScale(2.0f, POPUP_TIME).SetEase(Ease.InBack);
        p_background.DOFade(0.0f, POPUP_TIME);
        p_canvas.DOFade(0.0f, POPUP_TIME).OnComplete(
        () =>
        {
            p_onDone();
        });
    }
    //Popup Animations ---------------------------------------------------------------------------
}
