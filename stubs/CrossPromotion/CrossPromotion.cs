// Stand-in for the cross-promotion package (headless, for this project): a promotion is shown only
// when the setting GAME_CROSS_PROMOTION=1.
using System;
using UnityEngine;

public class CrossPromotion
{
    public static readonly CrossPromotion instance = new CrossPromotion();

    public bool crossPromotionCurrentlyDisplayed = Environment.GetEnvironmentVariable("GAME_CROSS_PROMOTION") == "1";
}

public class PopupController : MonoBehaviour
{
    public event Action closeAction;
}
