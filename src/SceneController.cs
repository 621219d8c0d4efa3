/*
 * Swaps the one additively loaded scene behind a view transition. A coroutine plays the enter
 * transition, waits, unloads the previous scene if there is one, frees memory, then loads the new
 * scene additively and makes it active. The caller's two callbacks are kept in fields and run
 * after the unload and after the load, so a second loadScene call before the first finishes
 * replaces them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class SceneController : MonoBehaviour
{
    private string m_scene;
    private Action m_sceneUnloaded;
    private Action m_sceneLoaded;
    private ApplicationController m_controller;
    private ViewController m_viewController;

    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_viewController = m_controller.viewController;
    }

    public void loadScene(string p_scene, Action p_sceneUnloaded, Action p_sceneLoaded)
    {
        m_sceneUnloaded = p_sceneUnloaded;
        m_sceneLoaded = p_sceneLoaded;

        StartCoroutine(loadScene(p_scene));
    }

    private IEnumerator loadScene(string p_scene)
    {
        m_viewController.enterTransition();
        yield return new WaitForSeconds(1.2f);

        // On the first load no scene name is stored yet, so there is nothing to unload.
        if (!string.IsNullOrEmpty(m_scene))
        {
            yield return SceneManager.UnloadSceneAsync(m_scene);
        }

        System.GC.Collect();
        yield return Resources.UnloadUnusedAssets();

        if(m_sceneUnloaded != null)
        {
            m_sceneUnloaded();
        }

        m_scene = p_scene;
        yield return SceneManager.LoadSceneAsync(m_scene, LoadSceneMode.Additive);
        // The scene must be made active after loading, or new objects and lighting settings would
        // keep following the previously active scene.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(m_scene));

        m_viewController.exitTransition();
        if(m_sceneLoaded != null)
        {
            m_sceneLoaded();
        }
        // Waits a second before signalling that the transition has ended.
        yield return new WaitForSeconds(1.0f);
        m_viewController.transtionEnded();
    }
}
