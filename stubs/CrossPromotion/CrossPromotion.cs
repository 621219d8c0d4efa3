// Stand-in for the cross-promotion package (headless, for this project): a promotion is shown only
// when the setting GAME_CROSS_PROMOTION=1; its popup raises closeAction when its close button is clicked.
using System;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotion
{
    public static readonly CrossPromotion instance = new CrossPromotion();

    public bool crossPromotionCurrentlyDisplayed = Environment.GetEnvironmentVariable("GAME_CROSS_PROMOTION") == "1";
}

public class PopupController : MonoBehaviour
{
    [SerializeField] Button m_closeButton;

    public event Action closeAction;

    void Awake() { m_closeButton.onClick.AddListener(() => closeAction?.Invoke()); }
}
