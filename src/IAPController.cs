/*
 * Runs the remove-ads purchase and purchase restoring through IAPManager events, keeping the
 * player informed with a popup. buyRemoveAds and restorePurchases open the popup and reset the
 * timeout before calling the store. The result handlers schedule a coroutine that shows a message,
 * closes the popup and runs a callback. Purchase success and failure set m_done, which callers
 * poll through isDone. While a popup is held, Update counts seconds and, past 30, starts closing
 * it with a timeout message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EasyMobile;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPController : MonoBehaviour
{
    public const float POPUP_DELAY = 2f;

    private float m_currentTimeout;

    private ApplicationController m_controller;
    private ViewController m_viewController;

    private Popup m_popup;
    private bool m_done;

    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_viewController = m_controller.viewController;

        // Hook event handlers
        IAPManager.PurchaseCompleted += purchaseComplete;
        IAPManager.PurchaseFailed += purchaseFailure;
        IAPManager.RestoreCompleted += restorePurchasesComplete;
        IAPManager.RestoreFailed += restorePurchasesFailed;
    }

    private void OnDisable()
    {
        // Un-hook event handlers
        IAPManager.PurchaseCompleted -= purchaseComplete;
        IAPManager.PurchaseFailed -= purchaseFailure;
        IAPManager.RestoreCompleted -= restorePurchasesComplete;
        IAPManager.RestoreFailed -= restorePurchasesFailed;
    }

    public void buyRemoveAds()
    {
        // Reuses an existing popup rather than opening a second one.
        if (m_popup == null)
        {
            m_popup = m_viewController.open(ViewDefinition.POPUP) as Popup;
            m_popup.setBody("connecting to the store...") ;
        }
        m_currentTimeout = 0;
        m_done = false;
        IAPManager.Purchase("RemoveAds");
    }

    public bool isDone()
    {
        return m_done;
    }

    private void purchaseComplete(IAPProduct p_product)
    {
        // The ads-removed flag is stored and saved before any popup work.
        PlayerPrefs.SetString("AdsRemoved", "true");
        PlayerPrefs.Save();

            string complete = "ads have now been removed.\n\nWELCOME TO PREMIUM SLAYIN'";

            m_popup = m_viewController.open(ViewDefinition.POPUP) as Popup;
            m_popup.setBody(complete);
            closePopup(complete, () =>
            {
                m_done = true;
            });
    }

    private void purchaseFailure(IAPProduct p_product)
    {
        // Unity's bool conversion is false for a destroyed popup as well as a null one, so no
        // message is shown then and m_done stays false.
        if(m_popup)
        {
            string complete = "sorry, your purchase has failed, try for premium slayin'";
            closePopup(complete, () =>
            {
                m_done = true;
            });
        }
    }

    public void restorePurchases()
    {
        m_popup = m_viewController.open(ViewDefinition.POPUP) as Popup;
        m_popup.setBody("connecting to the store...");
        m_currentTimeout = 0;

        IAPManager.RestorePurchases();
    }

    private void restorePurchasesComplete()
    {
        m_popup = m_viewController.open(ViewDefinition.POPUP) as Popup;
        closePopup("successfully restored all purchases!", () => { });
    }

    private void restorePurchasesFailed()
    {
        m_popup = m_viewController.open(ViewDefinition.POPUP) as Popup;
        closePopup("failed to restore purchases, please try again.", () => { });
    }

    private void closePopup(string p_message, Action p_complete)
    {
        StartCoroutine(closePopup(p_message, POPUP_DELAY, p_complete));
    }

    public void Update()
    {
        if (m_popup != null)
        {
            // Seconds since the last store call started.
            m_currentTimeout += Time.deltaTime;
            if (m_currentTimeout > 30)
            {
                closePopup("connection timeout, please check your internet settings and try again.", () => { });
            }
        }

    }

    /// <summary>
    /// The message appears after 2 seconds and the popup closes 2 seconds later, so the callback
    /// runs about 4 seconds after the call.
    /// </summary>
    private IEnumerator closePopup(string p_message, float p_delay, Action p_complete)
    {
        yield return new WaitForSeconds(p_delay);

        m_popup.setBody(p_message);

        yield return new WaitForSeconds(p_delay);

        m_viewController.close(ViewDefinition.POPUP);
        p_complete();
    }
}
