/*
 * Hides all four edge overlays and plays the drip animation; AcidWalker.applyAcid then re-enables
 * each edge whose neighbouring cell holds terrain.
 */
using UnityEngine;

public class AcidTile : MonoBehaviour
{
    public GameObject topTile;
    public GameObject bottomTile;
    public GameObject rightTile;
    public GameObject leftTile;
    SpriteAnimation m_animator;
    
    public void playAcidDrip()
    {
        m_animator = GetComponent<SpriteAnimation>();
        topTile.SetActive(false);
        bottomTile.SetActive(false);
        rightTile.SetActive(false);
        leftTile.SetActive(false);
        m_animator.Play("drip");
    }
}
