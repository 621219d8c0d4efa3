using UnityEngine;

public class TiledWall : Entity
{

    [SerializeField]
    private string tileId;
    [SerializeField]
    private Sprite m_topSprite;
    [SerializeField]
    private Sprite m_middleSprite;
    [SerializeField]
    private Sprite m_bottomSprite;
    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x0001;
    }
    /// <summary>
    /// Picks the top, middle or bottom sprite from same-tileId walls directly above and below.
    /// </summary>
    public void configureSprite() {
        TiledWall above = m_map.getEntity(layer, position + Vector2.up) as TiledWall;
        TiledWall bottom = m_map.getEntity(layer, position + Vector2.down) as TiledWall;
        // If the neighbours above and below hold other tileIds, the current sprite stays as it is.
        if(null != above && null != bottom) { //We need to find our tileset and figure out what to set our sprite to
            if(above.tileId.Equals(tileId) && bottom.tileId.Equals(tileId)) {
                m_renderer.sprite = m_middleSprite;
            } else if(above.tileId.Equals(tileId)) {
                m_renderer.sprite = m_bottomSprite;
            } else if(bottom.tileId.Equals(tileId)) {
                m_renderer.sprite = m_topSprite;
            }
        } else if(null != above) { // We are at the bottom of the tile
            if(above.tileId.Equals(tileId)) {
                m_renderer.sprite = m_bottomSprite;
            }
        } else if(null != bottom) { //We are at the top of the tile
            if(bottom.tileId.Equals(tileId)) {
                m_renderer.sprite = m_topSprite;
            }
        } else { //we are the only tile, just leave it as the bottom
            m_renderer.sprite = m_bottomSprite;
        }
    }
}
