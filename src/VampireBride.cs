/*
 * Enemy marked indestructible that chases the player with pathfinding each turn. planMove fills a
 * breadth-first distance grid from the player's cell and steps toward the neighbour with the
 * smallest distance. When that neighbour holds a player-flagged entity, it kills instead of
 * moving. The bride dies when a HolyWater player entity shares its cell. It kills a Player
 * standing directly above it. Deaths are counted in a static total shared by all brides. When the
 * total reaches TOTAL_BRIDES, the level completes two seconds later, and restoring a bride through
 * applyMeta takes one off the total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class VampireBride : Character
{
    /// <summary>
    /// Marks a cell as unreached or blocked; it equals int.MaxValue, so every real distance is
    /// smaller.
    /// </summary>
    public const int PATH_WALL = 0x7FFFFFFF;
    public const int TILE_BLOCK = 0x0005;
    /// <summary>
    /// Checked together with TILE_BLOCK only when the search expands upward, so these cells never
    /// get their distance from the cell beneath them.
    /// </summary>
    public const int DOWN_TILE_BLOCK = 0x0220;

    public FlashWhiteEffect m_flashWhiteEffect;
    
    Vector2 m_deathPosition;

    /// <summary>
    /// Distance grid indexed [y, x] and sized to the level in initialize. Each entry holds the step
    /// count to the player's cell, or PATH_WALL.
    /// </summary>
    int[,] m_nodes;

    /// <summary>
    /// Static, so shared by all brides; each initialize resets the destroyed count to 0.
    /// </summary>
    public static int TOTAL_BRIDES = 3;
    public static int TOTAL_BRIDES_DESTROYED = 0;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x0400;
        patrolling = true;
        team = Entity.ENEMY;
        indestructible = true;
        m_animator.Play("idle2");

        looking = (transform.localScale.x == 1f)?Vector2.right:Vector2.left;
        m_reverseFlip = true;
        m_nodes = new int[m_map.level.height, m_map.level.width];
        TOTAL_BRIDES_DESTROYED = 0;
        setRenderOrder(0);
    }

    /// <summary>
    /// When no neighbour is reachable, direction stays zero and nothing is planned.
    /// </summary>
    public override void planMove() {
        //Set the path buffer
        fillPathMap(m_controller.player.position, m_map);
        //read the path buffer to move towards the player
        getDirFromNodes();
        
        //Check if player died
        if(!direction.Equals(Vector2.zero)) {
            // The player's own cell has distance 0, so a bride beside the player picks it. This
            // check then turns the step into a kill and skips base.planMove.
            Entity entityAhead = m_map.getEntity(MapController.ENTITY_LAYER, position + direction);
            if(entityAhead != null && ((entityAhead.id & Entities.PLAYER) != 0)) {
                setKilledPlayer();
                m_controller.player.hit();
                return;
            } 
            
            base.planMove();

        }
    }
    
    /// <summary>
    /// Runs the base check first, then calls death for each HolyWater player entity on the same
    /// cell.
    /// </summary>
    public override void checkCollision(bool init=false) {
        base.checkCollision(init);
        List<Entity> playerEnts = m_map.playerEntities;
        for(int i = 0; i < playerEnts.Count; i++) {
            Entity entity = playerEnts[i];
            if(entity.position.Equals(position) && entity is HolyWater) {
                death();
            }
        }
        Character characterAbove = m_map.getEntity(MapController.ENTITY_LAYER, position + Vector2.up) as Character;
        // A Player directly above is killed unless the physics cell above carries the 0x0002 flag.
        if(characterAbove != null && characterAbove is Player && !m_map.containsObject(MapController.PHYSICS_LAYER, position + Vector2.up, 0x0002)) {
            characterAbove.death();
        }
    }

    public override void death() {
        
        base.death();
        playFinishAnimation();
        TOTAL_BRIDES_DESTROYED++;

        // With TOTAL_BRIDES at 3, the third death schedules levelComplete through a 2-second
        // DOTween delay.
        if(TOTAL_BRIDES_DESTROYED >= TOTAL_BRIDES) {
            DOVirtual.DelayedCall(2f, ()=>m_controller.levelComplete());
        }
    }

    void playFinishAnimation() {
        // Slides down at 0.1 seconds per empty cell, then plays the death sound and animation.
        // Example: two empty cells below give a 0.2-second move to 2 rows lower.
        int squishCount = getFloorDistance();
        transform.DOMove(position + Vector2.down * squishCount, 0.1f * squishCount)
            .SetEase(Ease.Linear)
            .OnComplete(()=>{
                SingletonBehaviour<AudioManager>.Instance.play("brideDeath");
                m_animator.Play("death");
            });
    }

    /// <summary>
    /// Counts empty cells straight below. It stops at the first cell holding anything in the entity
    /// or physics layer, or at row 0. Example: from y=3 with nothing below, it counts rows 2, 1 and
    /// 0 and returns 3.
    /// </summary>
    int getFloorDistance() {
        bool findGround = false;
        Vector2 testPoint = position;
        int count = 0;
        while(!findGround) {
            if(testPoint.y <= 0) {
                break;
            }

            testPoint += Vector2.down;
            Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, testPoint);
            Entity tile = m_map.getEntity(MapController.PHYSICS_LAYER, testPoint);
            if(tile == null && entity == null) {
                count++;
            } else {
                findGround = true;
            }
        }

        return count;

    }


    //Bride Vision -- We are using 4-way movement instead for pathfinding
    public void fillPathMap(Vector2 p_origin, MapController p_map) {
        // Breadth-first search over the whole level that labels each reachable cell with its step
        // count from p_origin, using four-way moves.
        float width = p_map.level.width;
        float height = p_map.level.height;
        int i, j;
        int depth = 0;
        Vector2 testPoint = Vector2.zero;
        //Set all nodes to be not reachable first
        for(i = 0; i < height; ++i) {
            for(j = 0; j < width; ++j) {
                m_nodes[i, j] = PATH_WALL;
            }
        }
        
        //We will do a breadth first search to fill the node buffer
        Queue<Vector2> bfsQueue = new Queue<Vector2>();
        //Add the player to it first and set them to be the origin
        bfsQueue.Enqueue(p_origin);
        // The origin is cast to int for indexing, so it must lie inside the grid. Its occupant is
        // not checked, so the player's own cell becomes 0.
        m_nodes[(int)p_origin.y, (int)p_origin.x] = 0;

        // nodeCount is the size of the current layer and depth its distance. Each outer pass
        // drains one layer and labels new cells depth + 1. Example: the player's neighbours get 1,
        // and their unvisited neighbours get 2.
        int nodeCount = bfsQueue.Count;

        while(nodeCount > 0) {
            //Run over all nodes
            while(nodeCount > 0) {
                testPoint = bfsQueue.Dequeue();
                nodeCount--;
                //Look around to adjacent nodes for available nodes and set them to be 

                //Look down:
                if(testPoint.y > 0) {
                    Vector2 searchPoint = new Vector2(testPoint.x, testPoint.y - 1);

                    // A neighbour is labelled only if it is unvisited, has no TILE_BLOCK in the
                    // physics layer and is empty in the entity layer. Other entities therefore
                    // block paths, and the bride's own cell stays PATH_WALL, which is harmless
                    // because only her neighbours are read.
                    if(m_nodes[(int)searchPoint.y, (int)searchPoint.x] == PATH_WALL
                        && !m_map.isEntity(MapController.PHYSICS_LAYER, searchPoint, TILE_BLOCK)
                        && m_map.getEntity(MapController.ENTITY_LAYER, searchPoint) == null) {

                        bfsQueue.Enqueue(searchPoint);
                        m_nodes[(int)searchPoint.y, (int)searchPoint.x] = depth + 1;
                    }
                }

                //look right:
                if(testPoint.x < (width - 1)) {
                    Vector2 searchPoint = new Vector2(testPoint.x + 1, testPoint.y);

                    if(m_nodes[(int)searchPoint.y, (int)searchPoint.x] == PATH_WALL
                        && !m_map.isEntity(MapController.PHYSICS_LAYER, searchPoint, TILE_BLOCK)
                        && m_map.getEntity(MapController.ENTITY_LAYER, searchPoint) == null) {
                        
                        bfsQueue.Enqueue(searchPoint);
                        m_nodes[(int)searchPoint.y, (int)searchPoint.x] = depth + 1;
                    }
                }

                //look up
                if(testPoint.y < (height - 1)) {
                    Vector2 searchPoint = new Vector2(testPoint.x, testPoint.y + 1);

                     // Upward expansion also rejects DOWN_TILE_BLOCK cells.
                     if(m_nodes[(int)searchPoint.y, (int)searchPoint.x] == PATH_WALL
                        && !m_map.isEntity(MapController.PHYSICS_LAYER, searchPoint, TILE_BLOCK | DOWN_TILE_BLOCK)
                        && m_map.getEntity(MapController.ENTITY_LAYER, searchPoint) == null) {
                        
                        bfsQueue.Enqueue(searchPoint);
                        m_nodes[(int)searchPoint.y, (int)searchPoint.x] = depth + 1;
                    }
                }

                //look left
                if(testPoint.x > 0) {
                    Vector2 searchPoint = new Vector2(testPoint.x - 1, testPoint.y);

                     if(m_nodes[(int)searchPoint.y, (int)searchPoint.x] == PATH_WALL
                        && !m_map.isEntity(MapController.PHYSICS_LAYER, searchPoint, TILE_BLOCK)
                        && m_map.getEntity(MapController.ENTITY_LAYER, searchPoint) == null) {
                        
                        bfsQueue.Enqueue(searchPoint);
                        m_nodes[(int)searchPoint.y, (int)searchPoint.x] = depth + 1;
                    }
                }
            }
            // Cells are labelled as they are enqueued and never queued twice, so the queue holds
            // exactly the next layer.
            nodeCount = bfsQueue.Count;
            depth++;
        }

    }
    //Vampire movement -- The player will be able to control who ends up blocking her off
    //So we need to figure out how to control her based off where the closest way to the
    //player is
    public void getDirFromNodes() {
        // Picks the neighbour with the smallest reachable distance, checking right, left, below
        // and above in that order. A tie keeps the earlier choice because the test is strict. Only
        // horizontal choices update looking. Example: right 4, left 3, below 3 gives left.
        int minNum = PATH_WALL;
        int testNum = 0;
        direction = Vector2.zero;
        //Look at all the nodes around her.
        //Look at node to her right:
        if(position.x < (m_map.level.width - 1)) {
            testNum = m_nodes[(int)position.y, (int)position.x + 1];
            if( testNum != PATH_WALL && testNum < minNum) {
                minNum = testNum;
                direction = Vector2.right;
                looking = direction;
            }
        }
        //look at node to her left:
        if(position.x > 0) {
            testNum = m_nodes[(int)position.y, (int)position.x - 1];
            if( testNum != PATH_WALL && testNum < minNum) {
                minNum = testNum;
                direction = Vector2.left;
                looking = direction;
            }
        }
        //look at node beneath her:
        if(position.y > 0) {
            testNum = m_nodes[(int)position.y - 1, (int)position.x];
            if(testNum != PATH_WALL && testNum < minNum) {
                minNum = testNum;
                direction = Vector2.down;
            
            }
        }
        //look at node ontop of her:
        if(position.y < (m_map.level.height - 1)) {
            testNum = m_nodes[(int)position.y + 1, (int)position.x];
            if( testNum != PATH_WALL && testNum < minNum) {
                minNum = testNum;
                direction = Vector2.up;

            }
        }
    }

    /// <summary>
    /// Whenever the bride is active after the restore, idle2 plays. If she was inactive before and
    /// is active after, she is taken off TOTAL_BRIDES_DESTROYED, which undoes the increment from
    /// death.
    /// </summary>
    public override void applyMeta(Meta p_meta) {
        bool wasInactive = false;
        if(!active) {
            wasInactive = true;
        }
        base.applyMeta(p_meta);
        
        if(active) {
            m_animator.Play("idle2");
            if(wasInactive) {
                --TOTAL_BRIDES_DESTROYED;
            }
        }
        Debug.LogFormat("Brides Destroyed: {0}", TOTAL_BRIDES_DESTROYED);
    }

}
