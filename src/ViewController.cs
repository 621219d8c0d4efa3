/*
 * Loads UI views from Resources prefabs by definition, parents them under the view canvas, and
 * tracks open views so that each definition has at most one instance. open returns the existing
 * view if there is one; otherwise it loads, initializes and opens it. close and closeImmediate
 * drop it from tracking. The class also drives the full-screen transition overlay and sets the
 * canvas scaler's match for wide screens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewController: MonoBehaviour
{
	public const float TRANSITION_FADE_TIME = 1.2f;

	[SerializeField]
	Camera m_camera;
	[SerializeField]
	RectTransform m_viewCanvas;
	[SerializeField]
	CanvasGroup m_transitionCanvas;
	[SerializeField]
	CanvasScaler m_scaler;
	[SerializeField]
	Animator m_transitionAnimator;
	[SerializeField]
	CanvasGroup m_promoPopup;

	ApplicationController m_controller;
	Dictionary<ViewDefinition, string> m_views;
	Dictionary<ViewDefinition, View> m_open;

	public CanvasGroup promoPopup { get { return m_promoPopup; } }

	public void initialize(ApplicationController p_controller)
	{
		m_controller = p_controller;
		// Screens wider than 2.1:1 weigh width and height equally (0.5); all others match width
		// only (0).
		if (m_camera.aspect > 2.1f)
			m_scaler.matchWidthOrHeight = 0.5f;
		else
			m_scaler.matchWidthOrHeight = 0;

        m_open = new Dictionary<ViewDefinition, View>();
        m_views = new Dictionary<ViewDefinition, string>();
        m_views.Add(ViewDefinition.INTRO, "Views/IntroScreen");
		m_views.Add(ViewDefinition.MAIN_MENU, "Views/MainMenu");
		m_views.Add(ViewDefinition.LEVEL_SELECTION, "Views/LevelSelection");
		m_views.Add(ViewDefinition.GAME_HUD, "Views/GameHud");
		m_views.Add(ViewDefinition.LEVEL_COMPLETE, "Views/LevelComplete");
		m_views.Add(ViewDefinition.LEVEL_FAILURE, "Views/LevelFailure");
		m_views.Add(ViewDefinition.PAUSE_MENU, "Views/PauseMenu");
		m_views.Add(ViewDefinition.END_GAME, "Views/EndGame");
		m_views.Add(ViewDefinition.REVIVE_MENU, "Views/ReviveMenu");
		m_views.Add(ViewDefinition.POPUP, "Views/Popup");
		m_views.Add(ViewDefinition.GAME_SERVICE_MENU, "Views/GameServiceMenu");
		m_views.Add(ViewDefinition.TRANSITION_LONDON_TO_EGYPT, "Views/LondonToEgyptTransition");
	}

	public View open(ViewDefinition p_definition)
	{
		View view = null;
		if (!m_open.ContainsKey(p_definition))
		{
			view = loadView(p_definition);
			view.open();
		}
		else
			view = m_open[p_definition];

		return view;
	}

	public void close(ViewDefinition p_definition)
	{
		View view;
		if (m_open.ContainsKey(p_definition))
		{
			view = m_open[p_definition];
			view.close();
			// Removing the entry means the next open call loads a fresh instance from the prefab.
			m_open.Remove(p_definition);
		}
	}

	public void closeImmediate(ViewDefinition p_definition)
	{
		View view;
		if (m_open.ContainsKey(p_definition))
		{
			view = m_open[p_definition];
			view.closeImmediate();
			m_open.Remove(p_definition);
		}
	}

    public void enterTransition()
    {
        // The overlay blocks input while the transition shows; exitTransition releases input, and
        // transtionEnded hides the object.
        m_transitionCanvas.gameObject.SetActive(true);
        m_transitionCanvas.blocksRaycasts = true;
        m_transitionAnimator.Play("TransitionIn");
        SingletonBehaviour<AudioManager>.Instance.play("transition", 0);
    }

    public void exitTransition()
    {
        m_transitionCanvas.blocksRaycasts = false;
        m_transitionAnimator.Play("TransitionOut");
        SingletonBehaviour<AudioManager>.Instance.play("transition", 0);
    }

    public void transtionEnded()
    {
        m_transitionCanvas.gameObject.SetActive(false);
    }

    IEnumerator exitTransitionWait()
    {
        AnimatorStateInfo l_state = m_transitionAnimator.GetCurrentAnimatorStateInfo(0);
        while (!l_state.IsName("Loading"))
            yield return false;
    }

	View loadView(ViewDefinition p_definition)
	{
		// Throws if the definition was not registered in initialize, because the dictionary lookup
		// fails.
		RectTransform template = Resources.Load<RectTransform>(m_views[p_definition]);
		RectTransform instance = Instantiate<RectTransform>(template);
		// Passing false keeps the prefab's local layout relative to the canvas instead of
		// preserving its world position.
		instance.SetParent(m_viewCanvas, false);
		View view = instance.GetComponent<View>();
		view.initialize(m_controller);
		m_open.Add(p_definition, view);
		return view;
	}
}
