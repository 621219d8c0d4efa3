/*
 * Builds and owns the grid model of a level: initialize decodes the controller's level JSON, and
 * createLevel instantiates one prefab per cell and registers entities in four position-keyed
 * layers. Those layers are shared by all queries. canMove, grounded and containsObject test cell
 * ids against bit masks, and move, teleport, addEntity and removeEntity keep the layers in step as
 * entities change cells. Every created entity is also appended to m_entities, whose order is the
 * index order that createUndoPoint snapshots and undo restores. Entities spawned while collisions
 * run are queued and merged into the team lists only after the collision pass.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapController : MonoBehaviour
{
    [SerializeField] public Transform m_stakePrefab;
    [SerializeField] public Transform m_fireballPrefab;
    [SerializeField] public Transform m_stakeEffectPrefab;

    public const int PHYSICS_LAYER = 0;
    public const int ENTITY_LAYER = 1;
    public const int PLAYER_MISSILE_LAYER = 2;
    public const int ENEMY_MISSILE_LAYER = 3;

    private GameController m_controller;
    private Level m_level;
    /// <summary>
    /// One dictionary per layer, indexed by the layer constants above, so list order must match
    /// those values. Each cell holds at most one entity per layer.
    /// </summary>
    private List<Dictionary<Vector2, Entity>> m_map;
    /// <summary>
    /// Snapshots pushed by createUndoPoint and popped by undo, newest first.
    /// </summary>
    private Stack<LevelBackup> m_backups;

    [HideInInspector]
    public List<Entity> playerEntities;
    [HideInInspector]
    public List<Entity> enemyEntities;
    [HideInInspector]
    public List<Entity> secondMove;
    /// <summary>
    /// Every live entity in creation order. Undo matches snapshot metas to this list by index, so
    /// entries must only ever be appended or removed from the tail.
    /// </summary>
    private List<Entity> m_entities;
    /// <summary>
    /// Holding areas for entities spawned during entityCollisionCheck. They are merged into the
    /// team lists after that method's loop, because adding to a List while foreach enumerates it
    /// throws.
    /// </summary>
    private List<Entity> m_enemiesToAdd;
    private List<Entity> m_playersToAdd;

    public Level level
    {
        get
        {
            return m_level;
        }
    }

    /// <summary>
    /// The four layer dictionaries must exist before createLevel runs, because createEntity and
    /// addEntity index m_map directly. The final collision pass runs with the init flag so enemies
    /// can react to their starting cells.
    /// </summary>
    public void initialize(GameController p_controller)
    {
        m_controller = p_controller;
        m_backups = new Stack<LevelBackup>();
        playerEntities = new List<Entity>();
        enemyEntities = new List<Entity>();
        m_enemiesToAdd = new List<Entity>();
        m_playersToAdd = new List<Entity>();
        m_entities = new List<Entity>();
        m_map = new List<Dictionary<Vector2, Entity>>();
        m_map.Add(new Dictionary<Vector2, Entity>());
        m_map.Add(new Dictionary<Vector2, Entity>());
        m_map.Add(new Dictionary<Vector2, Entity>());
        m_map.Add(new Dictionary<Vector2, Entity>());
        m_level = new Level();
        m_level.decode(m_controller.levelJson);
        createLevel(m_level);
        entityCollisionCheck(enemyEntities, true);
    }

    public Dictionary<Vector2, Entity> getLayer(int p_layer)
    {
        return m_map[p_layer];
    }

    public int getUndoCount()
    {
        return m_backups.Count;
    }

    public bool hasEntity(int p_layer, Vector2 p_position)
    {
        return m_map[p_layer].ContainsKey(p_position);
    }

    /// <summary>
    /// True only when an entity is present and its id shares at one or more bits with p_id, so p_id
    /// can combine several ids into one mask.
    /// </summary>
    public bool isEntity(int p_layer, Vector2 p_position, int p_id)
    {
        return getEntity(p_layer, p_position) != null && (getEntity(p_layer, p_position).id & p_id) != 0;
    }

    public Entity getEntity(int p_layer, Vector2 p_position)
    {
        if (hasEntity(p_layer, p_position))
        {
            return m_map[p_layer][p_position];
        }
        return null;
    }

    /// <summary>
    /// Linear scan of the enemy list rather than a layer lookup. It returns the first enemy at that
    /// position, or null when none matches.
    /// </summary>
    public Entity getEnemyEntity(Vector2 p_position)
    {
        return enemyEntities.Find(l_enemy => l_enemy.position == p_position);
    }

    /// <summary>
    /// With width 10 and height 8, x is accepted from 0 to 9 and y from 0 to 8. The upper y bound
    /// is height rather than height - 1 because createLevel places row 0 at y = height.
    /// </summary>
    public bool inBounds(Vector2 p_position)
    {
        return p_position.x < m_level.width && p_position.x > -1 && p_position.y < m_level.height + 1 && p_position.y > -1;
    }

    /// <summary>
    /// Answers whether p_entity may step one cell in p_direction, judged from the physics and
    /// entity layers around its current position. Only the four unit directions are handled, and
    /// any other vector returns false.
    /// </summary>
    public bool canMove(Entity p_entity, Vector2 p_direction)
    {
        int l_id = p_entity.id;
        Vector2 l_position = p_entity.position;

        // Not a pure query here. A sunk entity asked to move up is raised immediately, and true is
        // returned before bounds or layers are checked.
        if (p_entity.sinkLevel > 0 && p_direction.Equals(Vector2.up))
        {
            p_entity.raiseFromSink();
            return true;
        }

        if (!inBounds(l_position + p_direction))
        {
            return false;
        }

        Dictionary<Vector2, Entity> l_physicsLayer = m_map[PHYSICS_LAYER];
        Dictionary<Vector2, Entity> l_entityLayer = m_map[ENTITY_LAYER];
        Dictionary<Vector2, Entity> l_playerMissileLayer = m_map[PLAYER_MISSILE_LAYER];
        Dictionary<Vector2, Entity> l_enemyMissileLayer = m_map[ENEMY_MISSILE_LAYER];

        if (p_direction.Equals(Vector2.up))
        {
            Vector2 l_above = l_position + Vector2.up;
            Vector2 l_below = l_position + Vector2.down;

            bool l_entityAbove = l_entityLayer.ContainsKey(l_above);
            bool l_blockAbove = l_physicsLayer.ContainsKey(l_above) && (l_physicsLayer[l_position + Vector2.up].id & 1) != 0;
            bool l_groundBelow = l_physicsLayer.ContainsKey(l_below) && (l_physicsLayer[l_position + Vector2.down].id & 547) != 0;
            bool l_entityBelow = l_entityLayer.ContainsKey(l_below);
            bool l_ladderPresent = l_physicsLayer.ContainsKey(l_position) && (l_physicsLayer[l_position].id & 2) != 0;

            // Moving up needs a free target cell with no bit-1 block. An entity that falls also
            // needs support, which is a masked physics tile or an entity below, or a bit-2 tile in
            // its own cell.
            return !l_entityAbove && !l_blockAbove && (!p_entity.falls || (l_groundBelow || l_entityBelow || l_ladderPresent));
        }
        else if (p_direction.Equals(Vector2.right))
        {
            // check to right of player position, and two to the right for platform interactions.
            Vector2 l_right = l_position + Vector2.right;
            Vector2 l_rightRight = l_position + Vector2.right * 2;

            bool l_blocked = l_physicsLayer.ContainsKey(l_right) && (l_physicsLayer[l_right].id & 1) != 0;
            bool l_entityBlocked = l_entityLayer.ContainsKey(l_right);
            bool l_platformObstical = l_physicsLayer.ContainsKey(l_right) && (l_physicsLayer[l_right].id & 4) != 0;
            bool l_rightRightInBounds = inBounds(l_rightRight);
            // The mover's id is tested against mask 3.
            bool l_idHasPlayerOrCrateBit = (l_id & 3) != 0;
            bool l_entityRightRight = l_entityLayer.ContainsKey(l_rightRight);


            // The move is refused when the next cell is blocked or occupied, or when a patrolling
            // entity would enter a bit-4 tile. It is also refused when a mover with an id in mask
            // 3 faces a bit-4 tile whose far side, two cells over, is in bounds and holds an
            // entity.
            return !l_blocked && !l_entityBlocked && 
                (!p_entity.patrolling || !l_platformObstical) &&
                !(l_rightRightInBounds && l_idHasPlayerOrCrateBit && l_platformObstical && l_entityRightRight);
        }
        else if (p_direction.Equals(Vector2.left))
        {
            // check to left of player position, and two to the left for platform interactions.
            Vector2 l_left = l_position + Vector2.left;
            Vector2 l_leftLeft = l_position + Vector2.left * 2;

            bool l_blocked = l_physicsLayer.ContainsKey(l_left) && (l_physicsLayer[l_position + Vector2.left].id & 1) != 0;
            bool l_entityBlocked = l_entityLayer.ContainsKey(l_left);
            bool l_platformObstical = l_physicsLayer.ContainsKey(l_left) && (l_physicsLayer[l_left].id & 4) != 0;
            bool l_leftLeftInBounds = inBounds(l_leftLeft);
            bool l_idHasPlayerOrCrateBit = (l_id & 3) != 0;
            bool l_entityLeftLeft = l_entityLayer.ContainsKey(l_leftLeft);


            // Mirror of the rightward rule, using the cells one and two to the left.
            return !l_blocked && !l_entityBlocked && 
                (!p_entity.patrolling || !l_platformObstical) &&
                !(l_leftLeftInBounds && l_idHasPlayerOrCrateBit && l_platformObstical && l_entityLeftLeft);
        }
        else if (p_direction.Equals(Vector2.down))
        {
            Vector2 l_below = l_position + Vector2.down;

            bool l_physicsCheck = l_physicsLayer.ContainsKey(l_below) && (l_physicsLayer[l_below].id & 545) != 0;
            bool l_entityBelow = l_entityLayer.ContainsKey(l_below);

            // Downward moves only look at the cell below, and use mask 545 rather than the 547
            // used for ground elsewhere.
            return !l_physicsCheck && !l_entityBelow;
        }

        return false;
    }

    /// <summary>
    /// Plain negation of grounded with the same options, so climbing and entity support both count
    /// against falling by default.
    /// </summary>
    public bool canFall(Vector2 p_position, bool p_canClimb = false, bool p_checkForEntities = true)
    {
        return !grounded(p_position, p_canClimb, p_checkForEntities);
    }

    public bool canDeathDive(Vector2 p_position)
    {
        return !grounded(p_position, false, true);
    }

    public bool canDeathDiveThroughEntities(Vector2 p_position)
    {
        // Unlike canDeathDive, this passes through entities, because groundedForDeath only looks
        // at physics tiles.
        return !groundedForDeath(p_position, true);
    }

    /// <summary>
    /// Support comes from any of three sources: a physics tile below matching mask 547, any entity
    /// below when p_checkForEntities is set, or a bit-2 tile in the entity's own cell when
    /// p_canClimb is set.
    /// </summary>
    public bool grounded(Vector2 p_position, bool p_canClimb = false, bool p_checkForEntities = true)
    {
        bool l_physics = containsObject(PHYSICS_LAYER, p_position + Vector2.down, 547);

        Dictionary<Vector2, Entity> l_entityLayer = m_map[ENTITY_LAYER];
        bool l_entity = p_checkForEntities ? hasEntity(ENTITY_LAYER, p_position + Vector2.down) : false;
        bool l_climb = p_canClimb && containsObject(PHYSICS_LAYER, p_position, 2);

        return l_physics || l_entity || l_climb;
    }

    /// <summary>
    /// Only the physics tile below decides the result. The entity and climb terms are fixed to
    /// false, so p_canClimb has no effect.
    /// </summary>
    public bool groundedForDeath(Vector2 p_position, bool p_canClimb = false)
    {
        bool l_physics = containsObject(PHYSICS_LAYER, p_position + Vector2.down, 547);

        Dictionary<Vector2, Entity> l_entityLayer = m_map[ENTITY_LAYER];
        bool l_entity = false;
        bool l_climb = false;

        return l_physics || l_entity || l_climb;
    }

    public bool climbing(Vector2 p_position)
    {
        return containsObject(PHYSICS_LAYER, p_position, 2);
    }

    public bool containsObject(int p_layer, Vector2 p_position, int p_objectIds)
    {
        return m_map[p_layer].ContainsKey(p_position) && ((m_map[p_layer][p_position].id & p_objectIds) != 0);
    }

    /// <summary>
    /// Only id 1 is handled for each team. Any other id or team returns null and registers nothing.
    /// </summary>
    public Missile createMissile(int p_id, Vector2 p_position, Vector2 p_looking, int p_team)
    {
        Missile l_missile = null;
        if (p_team == Entity.PLAYER)
        {
            if (p_id == 1)
            {
                // The ground effect is spawned only when the player, not the missile position,
                // stands on support and is not on a climbable cell. It is destroyed after about
                // 0.47 seconds.
                if (grounded(m_controller.player.position) && !climbing(m_controller.player.position))
                {
                    Transform l_effect = Instantiate(m_stakeEffectPrefab);
                    l_effect.position = m_controller.player.effectTarget.position;
                    Destroy(l_effect.gameObject, 0.46662003f);
                }

                Transform l_missileTransform = Instantiate(m_stakePrefab);
                l_missileTransform.position = p_position;
                l_missileTransform.SetParent(transform);
                l_missileTransform.name = "Stake";
                l_missile = l_missileTransform.GetComponent<Missile>();
                l_missile.team = Entity.PLAYER;
                l_missile.initialize(m_controller, PLAYER_MISSILE_LAYER);
                l_missile.id = p_id;
                l_missile.looking = l_missile.direction = p_looking;
                l_missile.applyLooking();

                // When the cell is already taken in the missile layer, the stake is not put in the
                // layer but is still tracked in the team list and m_entities.
                if (!m_map[PLAYER_MISSILE_LAYER].ContainsKey(p_position))
                {
                    m_map[PLAYER_MISSILE_LAYER].Add(p_position, l_missile);
                }
                playerEntities.Add(l_missile);
                // The shake vector is the firing direction scaled by 5.
                m_controller.shake(p_looking * 5, p_position);
            }
        }
        else if (p_team == Entity.ENEMY)
        {
            if (p_id == 1)
            {
                Transform l_missileTransform = Instantiate(m_fireballPrefab);
                l_missileTransform.position = p_position;
                l_missileTransform.SetParent(transform);
                l_missileTransform.name = "Fireball";
                l_missile = l_missileTransform.GetComponent<Missile>();
                l_missile.team = Entity.ENEMY;
                l_missile.initialize(m_controller, ENEMY_MISSILE_LAYER);
                l_missile.id = p_id;
                l_missile.looking = l_missile.direction = p_looking;
                l_missile.applyLooking();
                // As with the stake, the fireball is registered in the layer only if its cell is
                // free.
                if (!m_map[ENEMY_MISSILE_LAYER].ContainsKey(p_position))
                {
                    m_map[ENEMY_MISSILE_LAYER].Add(p_position, l_missile);
                }
                enemyEntities.Add(l_missile);
            }
        }
        // Uses Unity's object truthiness, so the append happens only when a missile was actually
        // built.
        if(l_missile)
        {
            m_entities.Add(l_missile);
        }
        return l_missile;
    }

    /// <summary>
    /// Removes whatever is stored at the entity's current position, without checking that the
    /// stored entity is p_entity. A missing cell is logged, not thrown.
    /// </summary>
    public void removeEntity(int p_layer, Entity p_entity)
    {
        if (m_map[p_layer].ContainsKey(p_entity.position))
        {
            m_map[p_layer].Remove(p_entity.position);
        }
        else
        {
            Debug.LogWarningFormat("The map does not contain {0} @ {1}", p_entity.name, p_entity.position);
        }
    }

    /// <summary>
    /// Silent variant keyed by an explicit position, for cases where the entity's position field no
    /// longer matches the cell it occupies.
    /// </summary>
    public void removeEntity(int p_layer, Entity p_entity, Vector2 p_position)
    {
        if (m_map[p_layer].ContainsKey(p_position))
        {
            m_map[p_layer].Remove(p_position);
        }
    }

    /// <summary>
    /// Never overwrites: an occupied cell keeps its existing entity, and the new one is logged and
    /// left out of the layer.
    /// </summary>
    public void addEntity(int p_layer, Entity p_entity)
    {
        if (m_map[p_layer].ContainsKey(p_entity.position))
        {
            Debug.LogWarningFormat("trying to put {0} into {1} but {2} already exists there.", p_entity.name, p_entity.position, m_map[p_layer][p_entity.position].name);
            return;
        }
        m_map[p_layer].Add(p_entity.position, p_entity);
    }

    /// <summary>
    /// Same no-overwrite rule as above, but silent and keyed by an explicit position.
    /// </summary>
    public void addEntity(int p_layer, Entity p_entity, Vector2 p_position)
    {
        if (m_map[p_layer].ContainsKey(p_position))
        {
            return;
        }
        m_map[p_layer].Add(p_position, p_entity);
    }

    /// <summary>
    /// Clears the cell at the entity's current position, then claims the destination only if it is
    /// free. The entity's own position field is not changed here.
    /// </summary>
    public void teleport(int p_layer, Entity p_entity, Vector2 p_teleportPos)
    {
        if (m_map[p_layer].ContainsKey(p_entity.position))
        {
            m_map[p_layer].Remove(p_entity.position);
        }

        Vector2 l_position = p_teleportPos;
        if (!m_map[p_layer].ContainsKey(l_position))
        {
            m_map[p_layer].Add(l_position, p_entity);
        }
    }

    /// <summary>
    /// Must be called before the entity updates its own position, since both the cell to clear and
    /// the destination are computed from p_entity.position. For example, an entity at (3,2) moving
    /// right leaves (3,2) and claims (4,3)… more precisely (4,2), if that cell is free.
    /// </summary>
    public void move(int p_layer, Entity p_entity, Vector2 p_direction)
    {
        if (m_map[p_layer].ContainsKey(p_entity.position))
        {
            m_map[p_layer].Remove(p_entity.position);
        }

        Vector2 l_position = p_entity.position + p_direction;
        if (!m_map[p_layer].ContainsKey(l_position))
        {
            m_map[p_layer].Add(l_position, p_entity);
        }
    }

    /// <summary>
    /// Walks every layer grid row by row. Grid row y is placed at height - y, so with height 8 the
    /// top row lands at y 8 and the bottom row at y 1, which flips the data's top-down order into
    /// world up.
    /// </summary>
    private void createLevel(Level p_level)
    {
        m_controller.setCameraBoundries(p_level);

        for(int i = 0; i < m_level.level.Count; ++i)
        {
            GameObject layer = new GameObject(Level.LAYER_NAMES[i]);
            layer.transform.SetParent(transform);

            for (int y = 0; y < p_level.height; ++y)
            {
                for (int x = 0; x < p_level.width; ++x)
                {
                    // Level layer i is passed as layer i - 1, so grid 0 maps to -1 and grid 1 to
                    // PHYSICS_LAYER. createEntity adds 1 back to pick the prefab folder.
                    int l_layerId = i - 1;
                    string l_id = p_level.level[i][y, x];
                    Entity l_entity = createEntity(l_id, x, p_level.height - y, l_layerId, layer.transform);
                    if (null != l_entity)
                    {
                        // Bonus entities stay out of the map, so they never block cells or answer
                        // layer queries, but they are still tracked and updated.
                        if (!(l_entity is Bonus))
                        {
                            addEntity(l_entity.layer, l_entity);
                        }
                        m_entities.Add(l_entity);
                        if (l_entity is Ghost)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if (l_entity is Walker)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if (l_entity is Exit)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if (l_entity is Bonus)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if (l_entity is Player)
                        {
                            m_controller.setPlayer(l_entity as Player);
                        }
                        if (l_entity is Crate)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if(l_entity is TrapDoor)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if (l_entity is ReWalker)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if (l_entity is FastWalker)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if (l_entity is Flyer)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if (l_entity is BulletBlock)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is SpawnWalker)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is Portcullis)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if(l_entity is Chaser)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is AcidWalker)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is Golem)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is HolyWaterJar)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if(l_entity is Sign)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if(l_entity is Quicksand)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if(l_entity is Guillotine)
                        {
                            playerEntities.Add(l_entity);
                        }
                        if(l_entity is Skeleton)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is Mummy)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is Frankenstein)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is VampireBride)
                        {
                            enemyEntities.Add(l_entity);
                        }
                        if(l_entity is KingMummy)
                        {
                            enemyEntities.Add(l_entity);
                        }
                    }
                }
            }
        }

        // Runs only after every entity exists, because paths and connections look up entities by
        // cell. Tiled sprites are configured last.
        applyPaths(p_level);
        applyConnections(p_level);
        configureTiledSprites();
    }

    /// <summary>
    /// Links the physics-layer entity at each connection's source to the switch at its target, for
    /// the three source types handled. Afterwards the target is removed from its layer whether or
    /// not a link was made, so the switch no longer occupies a cell.
    /// </summary>
    private void applyConnections(Level p_level)
    {
        for(int i = 0; i < p_level.connections.Count; ++i)
        {
            Entity l_source = getEntity(PHYSICS_LAYER, p_level.connections[i].source); // Door
            Entity l_target = getEntity(PHYSICS_LAYER, p_level.connections[i].target); // TrapDoorSwitch
            if(l_source is TrapDoor && l_target is TrapDoorSwitch)
            {
                (l_source as TrapDoor).setSwitch(l_target.position, l_target.getAnimator(), l_target as TrapDoorSwitch);
            }
            if(l_source is Portcullis && l_target is TrapDoorSwitch)
            {
                (l_source as Portcullis).setSwitch(l_target.position, l_target.getAnimator(), l_target as TrapDoorSwitch);
            }
            if(l_source is HolyWaterJar && l_target is TrapDoorSwitch)
            {
                (l_source as HolyWaterJar).setSwitch(l_target.position, l_target.getAnimator(), l_target as TrapDoorSwitch);
            }
            if(l_target)
            {
                removeEntity(l_target.layer, l_target);
            }
        }
    }
    /// <summary>
    /// Each path is looked up by its target cell in the entity layer. An empty cell is only logged,
    /// and a character of an unhandled type gets no nodes.
    /// </summary>
    private void applyPaths(Level p_level)
    {
        for(int i = 0; i < p_level.paths.Count; ++i)
        {
            NodePath l_path = p_level.paths[i];
            Entity l_character = getEntity(ENTITY_LAYER, l_path.target);
            if (l_character != null)
            {
                if(l_character is PathCharacter)
                {
                    (l_character as PathCharacter).setNodes(l_path.points);
                }
                else if(l_character is BulletBlock)
                {
                    BulletBlock.setPath(l_character as BulletBlock, l_path.points);
                }
                else if(l_character is KingMummy)
                {
                    (l_character as KingMummy).setNodes(l_path.points);
                }
            }
            else
            {
                Debug.LogWarningFormat("No Path Character at {0}", l_path.target);
            }
        }
    }

    /// <summary>
    /// Captures the static walk phases, the controller's turn frames and one meta per entity in
    /// m_entities order. Entities appended later have no meta in this snapshot.
    /// </summary>
    public void createUndoPoint()
    {
        LevelBackup l_backup = new LevelBackup();
        l_backup.playerWalkPhase = Character.playerWalkPhase;
        l_backup.enemyWalkPhase = Character.enemyWalkPhase;
        l_backup.turnFrames = m_controller.turnFrames;
        l_backup.totalEntities = m_entities.Count;

        for(int i = 0; i < m_entities.Count; ++i)
        {
            l_backup.metas.Add(m_entities[i].getMeta());
        }

        m_backups.Push(l_backup);
    }

    /// <summary>
    /// An empty stack makes this a no-op.
    /// </summary>
    public void undo()
    {
        if(m_backups.Count <= 0)
        {
            return;
        }
        // All layers are emptied before metas are applied, and nothing in this method re-adds
        // cells, so restoring map occupancy rests on the applyMeta calls.
        for(int i = 0; i < m_map.Count; ++i)
        {
            m_map[i].Clear();
        }
        LevelBackup l_backup = m_backups.Pop();
        Character.playerWalkPhase = l_backup.playerWalkPhase;
        Character.enemyWalkPhase = l_backup.enemyWalkPhase;
        m_controller.turnFrames = l_backup.turnFrames;

        int l_metaCount = l_backup.totalEntities;

        for(int i = 0; i < l_backup.totalEntities; ++i)
        {
            m_entities[i].applyMeta(l_backup.metas[i]);
        }

        // Entities created after the snapshot sit past index totalEntities. They are removed from
        // the tail backwards so that RemoveAt does not shift indices still to be visited.
        if(m_entities.Count > l_metaCount)
        {
            for (int i = m_entities.Count - 1; i >= l_metaCount; i--)
            {
                Entity l_entity = m_entities[i];
                if (playerEntities.Contains(l_entity))
                {
                    playerEntities.Remove(l_entity);
                }

                if (enemyEntities.Contains(l_entity))
                {
                    enemyEntities.Remove(l_entity);
                }

                l_entity.removeUnknownEntity();
                m_entities.RemoveAt(i);
            }
        }
    }

    private void configureTiledSprites()
    {
        foreach(Entity l_entity in m_entities)
        {
            if(l_entity is TiledWall)
            {
                (l_entity as TiledWall).configureSprite();
            }
        }
    }

    /// <summary>
    /// Only active entities check collisions. Spawns queued during the loop join the team lists
    /// afterwards, so they skip this pass and take part in the next one.
    /// </summary>
    public void entityCollisionCheck(List<Entity> p_entities, bool p_init = false)
    {
        foreach (Entity l_entity in p_entities)
        {
            if (l_entity.active)
            {
                l_entity.checkCollision(p_init);
            }
        }
        for (int i = 0; i < m_enemiesToAdd.Count; ++i)
        {
            enemyEntities.Add(m_enemiesToAdd[i]);
        }
        for (int i = 0; i < m_playersToAdd.Count; ++i)
        {
            playerEntities.Add(m_playersToAdd[i]);
        }
        m_enemiesToAdd.Clear();
        m_playersToAdd.Clear();
    }

    public void update()
    {
        m_entities.ForEach(l_entity =>
        {
            l_entity.update();
        });
    }

    /// <summary>
    /// Parents the walker under the child named "entity". The walker enters the entity layer at
    /// once, but reaches enemyEntities only through the queue, so this is usable from inside a
    /// collision pass.
    /// </summary>
    public Walker createWalker(Vector2 p_position, int p_scaleX)
    {
        string l_prefabPath = "Prefabs/entity/WalkerMC";
        Transform l_prefab = Resources.Load<Transform>(l_prefabPath);
        Transform l_handler = Instantiate(l_prefab);
        l_handler.SetParent(transform.Find("entity"));
 
        l_handler.localPosition = p_position;

        l_handler.localScale = new Vector3(p_scaleX, 1, 1);

        Walker l_entity = l_handler.GetComponent<Walker>();
        l_entity.name = l_entity.name.Replace("(Clone)", string.Empty);
        l_entity.name += string.Format("[{0},{1}]", p_position.x, p_position.y);
        l_entity.initialize(m_controller, ENTITY_LAYER);
        addEntity(ENTITY_LAYER, l_entity);
        m_enemiesToAdd.Add(l_entity);
        m_entities.Add(l_entity);
        return l_entity;
    }

    /// <summary>
    /// Unlike createWalker, the holy water is not put into any map layer. It is only queued for
    /// playerEntities and tracked in m_entities.
    /// </summary>
    public HolyWater createHolyWater(Vector2 p_position, int p_scaleX)
    {
        string l_prefabPath = "Prefabs/entity/HolyWaterMC";
        Transform l_prefab = Resources.Load<Transform>(l_prefabPath);
        Transform l_handler = Instantiate(l_prefab);
        l_handler.SetParent(transform.Find("entity"));

        l_handler.localPosition = p_position;

        l_handler.localScale = new Vector3(p_scaleX, 1, 1);

        HolyWater l_entity = l_handler.GetComponent<HolyWater>();
        l_entity.name = l_entity.name.Replace("(Clone)", string.Empty);
        l_entity.name += string.Format("[{0},{1}]", p_position.x, p_position.y);
        l_entity.initialize(m_controller, ENTITY_LAYER);
        m_playersToAdd.Add(l_entity);
        m_entities.Add(l_entity);
        return l_entity;
    }

    /// <summary>
    /// Returns null for "-" cells, for layer 4, for unknown prefabs, and for prefabs without an
    /// Entity component, which are left in the scene as decoration. A leading "%" mirrors the
    /// prefab horizontally, and each "+" adds a clockwise quarter turn. For example "%X++" loads X
    /// with scale x -1 and rotation -180.
    /// </summary>
    public Entity createEntity(string p_id, int p_x, int p_y, int p_layer, Transform p_parent, Meta p_meta = null)
    {
        if (p_id.Equals("-"))
        {
            return null;
        }

        if(p_layer == 4)
        {
            return null;
        }
        /**
         * Special Cases:
         *  Because prefab names with two words (The underscore demarks the encode aspects)
         *  This can cause issues. 
         *  Have to apply special casing here.
         */
        Vector2 l_doorSlide = Vector2.zero;
        float l_scaleX = 1;
        int l_rotateZ = 0;
        int l_quarterTurns = 0;
        if (p_id.Contains("%"))
        {
            p_id = p_id.Replace("%", string.Empty);
            l_scaleX = -1;
        }
        if (p_id.Contains("+"))
        {
            l_rotateZ = l_quarterTurns = p_id.Count(x => x == '+');
            p_id = p_id.Replace("+", string.Empty);
        }
        if (p_id.Equals("DoorClosedMC"))
        {
            l_doorSlide = Vector2.zero;
            p_id = "DoorMC";
        }
        else if (p_id.Equals("DoorOpenLeftMC"))
        {
            l_doorSlide = Vector2.left;
            p_id = "DoorMC";
        }
        else if (p_id.Equals("DoorOpenRightMC"))
        {
            l_doorSlide = Vector2.right;
            p_id = "DoorMC";
        }
        if (p_id.Contains("SignMC"))
        {
            p_id = "SignMC";
        }

        // The layer folder is LAYER_NAMES[p_layer + 1], which undoes the minus one applied in
        // createLevel.
        string l_prefabPath = string.Format("Prefabs/{0}/{1}", Level.LAYER_NAMES[p_layer + 1], p_id);
        Transform l_prefab = Resources.Load<Transform>(l_prefabPath);
        if (null == l_prefab)
        {
            return null;
        }

        Transform l_handler = Instantiate(l_prefab);
        l_handler.SetParent(p_parent);
        l_handler.localPosition = new Vector2(p_x, p_y);
        l_handler.localScale = new Vector2(l_scaleX, 1);
        if (l_quarterTurns > 0)
        {
            l_handler.eulerAngles = new Vector3(0, 0, -90 * l_quarterTurns);
        }
        Entity l_entity = l_handler.GetComponent<Entity>();
        if (null == l_entity)
        {
            l_handler.name = p_id;
            if (l_handler.childCount > 0)
            {
                Transform child = l_handler.GetChild(0);
                SpriteRenderer l_spriteRenderer = child.GetComponentInChildren<SpriteRenderer>();
                // Multi-cell decorations are offset by half a cell per extra cell at 32 pixels per
                // cell. A 96 by 64 sprite gives 2 and 1 extra cells, so the child moves to (1,
                // -0.5).
                int l_extraCellsX = Mathf.FloorToInt((l_spriteRenderer.sprite.rect.width / 32)) - 1;
                int l_extraCellsY = Mathf.FloorToInt(l_spriteRenderer.sprite.rect.height / 32) - 1;
                child.localPosition = new Vector2(l_extraCellsX * 0.5f, -l_extraCellsY * 0.5f);
            }
            else
            {
                Debug.LogWarningFormat("Background {0} does not have a child renderer", l_handler);
            }
            return null;
        }
        l_entity.name = l_entity.name.Replace("(Clone)", string.Empty);
        l_entity.name += string.Format("[{0},{1}]", p_x, p_y);
        l_entity.initialize(m_controller, p_layer);
        if(l_entity is Door)
        {
            (l_entity as Door).setDoor(l_doorSlide, false);
        }
        if(l_entity is BulletBlock)
        {
            // The rotation is cleared here and passed to setDirection as a quarter-turn count
            // instead.
            l_handler.eulerAngles = Vector3.zero;
            (l_entity as BulletBlock).setDirection(l_rotateZ);
        }
        if(l_entity is ReflectorMC)
        {
            (l_entity as ReflectorMC).setReflectDirection(l_rotateZ);
        }
        // An optional meta is applied after initialize, so it overrides the default state.
        if (p_meta != null)
        {
            l_entity.applyMeta(p_meta);
        }
        return l_entity;
    }
}
