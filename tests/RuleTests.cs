// The rules the jobs rest on, in this process: the engine state is static, so these run one at a
// time, each from a fresh engine (most boot the player's composition on a small probe level).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

[Collection("engine")]
public class RuleTests
{
    /// <summary>
    /// Reads a field by name through reflection, starting at the runtime type and walking up the
    /// base types. DeclaredOnly limits each lookup to that one type, so private fields declared on
    /// a base class are still reached, and a same-named field on a derived type wins. If no type
    /// declares the name, it throws MissingFieldException; a wrong T fails at the cast.
    /// </summary>
    static T field<T>(object p_owner, string p_name)
    {
        for (System.Type t = p_owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo l_field = t.GetField(p_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (l_field != null) return (T)l_field.GetValue(p_owner);
        }
        throw new System.MissingFieldException(p_name);
    }

    /// <summary>
    /// Creates the entity through the map, then registers it with addEntity under the layer the new
    /// entity reports rather than p_layer, so later map queries see it.
    /// </summary>
    static Entity put(MapController p_map, string p_id, int p_x, int p_y, int p_layer)
    {
        Entity l_entity = p_map.createEntity(p_id, p_x, p_y, p_layer, p_map.transform);
        p_map.addEntity(l_entity.layer, l_entity);
        return l_entity;
    }

    /// <summary>
    /// A bare Entity on its own GameObject that is never added to the map; it only serves as the
    /// mover passed to canMove. Only position, falls, id and patrolling are set, with defaults of
    /// falling, id 0 and not patrolling.
    /// </summary>
    static Entity probe(float p_x, float p_y, bool p_falls = true, int p_id = 0, bool p_patrolling = false)
    {
        Entity l_probe = new GameObject("probe").AddComponent<Entity>();
        l_probe.position = new Vector2(p_x, p_y);
        l_probe.falls = p_falls;
        l_probe.id = p_id;
        l_probe.patrolling = p_patrolling;
        return l_probe;
    }

    [Fact]
    public void MapMovementAndGroundMasks()
    {
        // Fixtures on the probe level: a ladder at (5, 5), a ledge at (7, 5), spikes at (8, 5), a
        // crate on layer 1 at (9, 5), and extra walls at (3, 6) and (4, 7).
        MapController l_map = PlayerRun.Boot(PlayerRun.ProbeLevel).map;
        put(l_map, "LadderMC", 5, 5, 0);
        put(l_map, "LedgeMC", 7, 5, 0);
        put(l_map, "SpikesMC", 8, 5, 0);
        put(l_map, "CrateMC", 9, 5, 1);
        put(l_map, "TiledWallMC", 3, 6, 0);
        put(l_map, "TiledWallMC", 4, 7, 0);

        // Ground is a wall, ladder or ledge below (mask 547), or an entity when entities count.
        Assert.True(l_map.canFall(new Vector2(4, 6)));
        // (5, 6) stands on the ladder, and (7, 6) on the ledge, so both are grounded.
        Assert.True(l_map.grounded(new Vector2(5, 6)));
        Assert.True(l_map.grounded(new Vector2(7, 6)));
        // (8, 6) is over the spikes, which do not count as ground, so it can fall.
        Assert.True(l_map.canFall(new Vector2(8, 6)));
        // (9, 6) stands on the crate: grounded with the default flags, but with both flags false
        // the crate no longer counts and the cell can fall.
        Assert.True(l_map.grounded(new Vector2(9, 6)));
        Assert.True(l_map.canFall(new Vector2(9, 6), false, false));
        // (5, 5) is the ladder cell itself, with open air below, so canFall holds; the extra true
        // argument lets grounded accept it.
        Assert.True(l_map.canFall(new Vector2(5, 5)));
        Assert.True(l_map.grounded(new Vector2(5, 5), true));

        // Sideways: walls and entities block; down: a ladder below does not (mask 545), a ledge does.
        Assert.False(l_map.canMove(probe(4, 6), Vector2.left));
        Assert.True(l_map.canMove(probe(4, 6), Vector2.right));
        Assert.False(l_map.canMove(probe(8, 5), Vector2.right));
        // From (5, 6), down enters the ladder at (5, 5); from (7, 6), down would enter the ledge
        // at (7, 5).
        Assert.True(l_map.canMove(probe(5, 6), Vector2.down));
        Assert.False(l_map.canMove(probe(7, 6), Vector2.down));
        Assert.False(l_map.canMove(probe(4, 6), new Vector2(1, 1)));

        // Up: a falling entity needs ground or a ladder in its cell; a wall above blocks anyone.
        Assert.False(l_map.canMove(probe(6, 6), Vector2.up));
        Assert.True(l_map.canMove(probe(6, 6, false), Vector2.up));
        // On the ladder at (5, 5), and above the ledge at (7, 6), a falling probe may move up.
        Assert.True(l_map.canMove(probe(5, 5), Vector2.up));
        Assert.True(l_map.canMove(probe(7, 6), Vector2.up));
        // Even a non-falling probe is stopped by the wall put at (4, 7).
        Assert.False(l_map.canMove(probe(4, 6, false), Vector2.up));

        // A closed door (platform bit 4) stops patrollers, and the hunter when something stands behind it.
        put(l_map, "DoorClosedMC", 6, 4, 0);
        // The door is at (6, 4), directly right of the probe at (5, 4); the probe with id 4 is
        // also marked patrolling.
        Assert.False(l_map.canMove(probe(5, 4, true, 4, true), Vector2.right));
        Assert.True(l_map.canMove(probe(5, 4, true, 1), Vector2.right));
        put(l_map, "CrateMC", 7, 4, 1);
        // With the crate now at (7, 4) behind the door, id 1 is stopped while id 0 still passes.
        Assert.False(l_map.canMove(probe(5, 4, true, 1), Vector2.right));
        Assert.True(l_map.canMove(probe(5, 4, true, 0), Vector2.right));
    }

    [Fact]
    public void LevelDecodeExpandsRunLengthsAndFlipsConnectionsAndPaths()
    {
        // A bare Level, with no boot; decode also writes the static Character walk phases, as the
        // last two asserts check.
        Level l_level = new Level();
        l_level.decode("{\"level\":{\"name\":\"T\",\"width\":3,\"height\":10,\"playerWalkPhase\":1,\"enemyWalkPhase\":1}," +
            "\"layers\":{\"tile\":\"A:2,B,-:26,C%+\",\"entity\":\"\"},\"conn\":[{\"sx\":1,\"sy\":3,\"mx\":2,\"my\":0}]," +
            "\"paths\":[{\"x\":1,\"y\":4,\"pts\":[{\"x\":1,\"y\":4},{\"x\":2,\"y\":6}]}]}");

        // Six grids come back, although the JSON names only two layers.
        Assert.Equal(6, l_level.level.Count);
        string[,] l_tiles = l_level.level[1];
        // Run lengths expand along the second index, then the first: A, A, B fill row 0 and 26
        // blanks follow, so the 30th cell (3 × 10 = 30) lands at [9, 2], with "C%+" kept whole as
        // one id.
        Assert.Equal(new[] { "A", "A", "B", "-", "C%+" }, new[] { l_tiles[0, 0], l_tiles[0, 1], l_tiles[0, 2], l_tiles[5, 1], l_tiles[9, 2] });
        Assert.All(new[] { l_level.level[0], l_level.level[2] }, l => Assert.All(l.Cast<string>(), c => Assert.Equal("-", c)));
        // Connections and paths map y to height − y: sy 3 becomes 10 − 3 = 7, my 0 becomes 10,
        // path start y 4 becomes 6, and point y 6 becomes 4.
        Assert.Equal(new Vector2(1, 7), l_level.connections[0].source);
        Assert.Equal(new Vector2(2, 10), l_level.connections[0].target);
        Assert.Equal(new Vector2(1, 6), l_level.paths[0].target);
        Assert.Equal(new[] { new Vector2(1, 6), new Vector2(2, 4) }, l_level.paths[0].points);
        Assert.Equal(1, Character.playerWalkPhase);
        Assert.Equal(1, Character.enemyWalkPhase);
    }

    [Fact]
    public void UndoRestoresTheMetasAndRemovesEntitiesCreatedSinceThePoint()
    {
        // The probe level with a guillotine at (10, 7), over an open column.
        GameController l_game = PlayerRun.Boot(PlayerRun.ProbeLevel.Replace("-:61,PlayerMC", "-:22,GuillotineMC,-:38,PlayerMC"));
        MapController l_map = l_game.map;
        Player l_player = l_game.player;
        // The hunter's cell before the point, which undo must give back.
        Vector2 l_start = l_player.position;
        // This walker is created before the undo point, so undo must keep it.
        Walker l_before = l_map.createWalker(new Vector2(8, 3), 1);
        l_map.entityCollisionCheck(new List<Entity>());
        // The blade two cells down when the point is made, three when it is undone.
        Guillotine l_guillotine = (Guillotine)l_map.getEntity(MapController.ENTITY_LAYER, new Vector2(10, 7));
        l_guillotine.planMove();
        l_guillotine.planMove();
        // The count before the point, so that the later check shows undo used up exactly the one
        // point made here.
        int l_points = l_map.getUndoCount();
        int l_phase = Character.playerWalkPhase;

        l_map.createUndoPoint();
        // Everything from here to undo happens after the point: a third blade step, a new walker,
        // and a hunter step right.
        l_guillotine.planMove();
        Walker l_after = l_map.createWalker(new Vector2(6, 3), 1);
        l_map.entityCollisionCheck(new List<Entity>());
        // The hunter is moved on the map grid and in its own position as two separate steps; undo
        // must restore both.
        l_map.move(MapController.ENTITY_LAYER, l_player, Vector2.right);
        l_player.position += Vector2.right;
        // Flips the phase between 0 and 1, so a restore is visible.
        Character.playerWalkPhase = 1 - l_phase;
        l_map.undo();

        // Asserts that undo popped the point it used.
        Assert.Equal(l_points, l_map.getUndoCount());
        Assert.Equal(l_phase, Character.playerWalkPhase);
        Assert.Equal(l_start, l_player.position);
        Assert.Same(l_player, l_map.getEntity(MapController.ENTITY_LAYER, l_start));
        Assert.Null(l_map.getEntity(MapController.ENTITY_LAYER, l_start + Vector2.right));
        Assert.Same(l_before, l_map.getEntity(MapController.ENTITY_LAYER, new Vector2(8, 3)));
        Assert.Contains(l_before, l_map.enemyEntities);
        Assert.DoesNotContain(l_after, l_map.enemyEntities);
        Assert.Null(l_map.getEntity(MapController.ENTITY_LAYER, new Vector2(6, 3)));
        // Two planMove calls before the point put the blade entity at (10, 7 − 2) = (10, 5). After
        // undo, the physics layer holds nothing there, and (10, 4), reached by the third step, is
        // empty again.
        Assert.Same(l_guillotine, l_map.getEntity(MapController.ENTITY_LAYER, new Vector2(10, 5)));
        Assert.Null(l_map.getEntity(MapController.PHYSICS_LAYER, new Vector2(10, 5)));
        Assert.Null(l_map.getEntity(MapController.ENTITY_LAYER, new Vector2(10, 4)));
        // Unity's == reports destroyed objects as null while the C# reference stays set, so after
        // a second of engine time this shows the walker made after the point was destroyed and the
        // earlier one kept.
        Engine.RunSeconds(1);
        Assert.True(l_after == null);
        Assert.False(l_before == null);
    }

    [Fact]
    public void PathCharacterWalksOpenPathsBackAndClosedOnesRound()
    {
        MapController l_map = PlayerRun.Boot(PlayerRun.ProbeLevel).map;
        // Created but not added to the map; only its path bookkeeping is checked.
        PathCharacter l_bat = (PathCharacter)l_map.createEntity("FlyerMC", 4, 5, 1, l_map.transform);
        Vector2 a = new Vector2(4, 5), b = new Vector2(4, 7), c = new Vector2(7, 7), d = new Vector2(7, 5);

        l_bat.setNodes(new List<Vector2> { a, b, c, d });
        // An open path is walked there and back: for n = 4 nodes, the stored path has 2n − 2 = 6
        // entries, a b c d c b.
        Assert.Equal(new[] { a, b, c, d, c, b }, field<List<Vector2>>(l_bat, "m_path"));
        // A marker on every cell of each segment, both ends included.
        Assert.Equal(new[] { a, new Vector2(4, 6), b, b, new Vector2(5, 7), new Vector2(6, 7), c, c, new Vector2(7, 6), d },
            field<List<Transform>>(l_bat, "m_nodes").Select(n => (Vector2)n.position));

        // A last node equal to the first closes the loop, so the repeated a is dropped and no way
        // back is added.
        l_bat.setNodes(new List<Vector2> { a, b, c, d, a });
        Assert.Equal(new[] { a, b, c, d }, field<List<Vector2>>(l_bat, "m_path"));
        // With two nodes, 2n − 2 = 2, so the there-and-back path is just a, b.
        l_bat.setNodes(new List<Vector2> { a, b });
        Assert.Equal(new[] { a, b }, field<List<Vector2>>(l_bat, "m_path"));
    }

    [Fact]
    public void BulletBlockFiresEveryFirstSegmentLengthTurns()
    {
        MapController l_map = PlayerRun.Boot(PlayerRun.ProbeLevel).map;
        // The block created from this id faces down, as the next assert checks.
        BulletBlock l_block = (BulletBlock)put(l_map, "BulletBlockMC+", 6, 7, 1);
        Assert.Equal(Vector2.down, l_block.direction);

        // The delay is the first segment's length: (2, 5) to (2, 9) gives 4, and (1, 3) to (6, 3)
        // gives 5.
        BulletBlock.setPath(l_block, new List<Vector2> { new Vector2(2, 5), new Vector2(2, 9) });
        Assert.Equal(4, field<int>(l_block, "m_shootDelay"));
        BulletBlock.setPath(l_block, new List<Vector2> { new Vector2(1, 3), new Vector2(6, 3) });
        Assert.Equal(5, field<int>(l_block, "m_shootDelay"));
        // A diagonal first segment reads 5, the same as after the previous call.
        BulletBlock.setPath(l_block, new List<Vector2> { new Vector2(1, 3), new Vector2(2, 4) });
        Assert.Equal(5, field<int>(l_block, "m_shootDelay"));
        // With no path, the delay is 1.
        BulletBlock.setPath(l_block, null);
        Assert.Equal(1, field<int>(l_block, "m_shootDelay"));

        // A delay of 2: the first planMove fires nothing, the second fires one fireball in the
        // block's direction.
        BulletBlock.setPath(l_block, new List<Vector2> { new Vector2(0, 0), new Vector2(0, 2) });
        l_block.planMove();
        Assert.Empty(l_map.enemyEntities.OfType<Missile>());
        l_block.planMove();
        Missile l_fireball = Assert.Single(l_map.enemyEntities.OfType<Missile>());
        Assert.Equal(Vector2.down, l_fireball.direction);
        Assert.Equal(2, field<int>(l_block, "m_count"));
        // A fireball fired into a cell that holds one already leaves that one in the cell.
        Assert.NotNull(l_map.createMissile(1, l_fireball.position, Vector2.down, 2));
        Assert.Same(l_fireball, l_map.getEntity(MapController.ENEMY_MISSILE_LAYER, l_fireball.position));
    }

    [Fact]
    public void ChaserAndBrideMapStepsAroundWallsAndEntities()
    {
        MapController l_map = PlayerRun.Boot(PlayerRun.ProbeLevel).map;
        // Walls at x = 5 for y 5 to 7 leave row 4 as the way round; the crate at (4, 6) sits
        // beside the hunter's cell (3, 6).
        foreach (Vector2 l_wall in new[] { new Vector2(5, 5), new Vector2(5, 6), new Vector2(5, 7), new Vector2(9, 7) }) put(l_map, "TiledWallMC", (int)l_wall.x, (int)l_wall.y, 0);
        put(l_map, "LedgeMC", 10, 7, 0);
        put(l_map, "CrateMC", 4, 6, 1);
        Vector2 l_hunter = new Vector2(3, 6);

        foreach (string l_id in new[] { "ChaserMC", "VampireBrideMC" })
        {
            // Both types start at (6, 7); each gets the same map and hunter cell through its own
            // fillPathMap.
            Character l_enemy = (Character)l_map.createEntity(l_id, 6, 7, 1, l_map.transform);
            if (l_enemy is Chaser) { ((Chaser)l_enemy).fillPathMap(l_hunter, l_map); ((Chaser)l_enemy).getDirFromNodes(); }
            else { ((VampireBride)l_enemy).fillPathMap(l_hunter, l_map); ((VampireBride)l_enemy).getDirFromNodes(); }
            // A worked case for the step map: (6, 6) costs 7 by (3, 5), (4, 5), (4, 4), (5, 4),
            // (6, 4) and (6, 5). The enemy at (6, 7) therefore steps down into it.
            int[,] l_steps = field<int[,]>(l_enemy, "m_nodes");
            // [y, x]: the hunter 0, around the crate, round the wall through row 4; a ledge is not entered upward.
            Assert.Equal(new[] { 0, int.MaxValue, 2, 7, 8, int.MaxValue, 10, int.MaxValue },
                new[] { l_steps[6, 3], l_steps[6, 4], l_steps[7, 4], l_steps[6, 6], l_steps[5, 8], l_steps[7, 10], l_steps[5, 10], l_steps[6, 5] });
            Assert.Equal(Vector2.down, l_enemy.direction);
        }
    }

    [Fact]
    public void InputTurnsDragsIntoSwipesAndShortPressesIntoTaps()
    {
        // Starts from a fresh engine without booting the player, since only the input component is
        // needed.
        Engine.Reset();
        InputController l_input = new GameObject("input").AddComponent<InputController>();
        // Moves the mouse to an offset from (100, 100), sets the button, runs one frame and
        // returns that frame's swipe result.
        System.Func<float, float, bool, int> at = (x, y, down) =>
        {
            Input.SetMousePosition(new Vector3(100 + x, 100 + y));
            Input.SetMouseButton(0, down);
            Engine.Frame();
            return l_input.getSwipeDirection();
        };
        // Presses at the origin; the offsets that follow are read while the button is held.
        at(0, 0, true);
        Assert.Equal(SwipeDirection.RIGHT, at(60, 10, true));
        Assert.Equal(SwipeDirection.DOWN, at(10, -70, true));
        Assert.Equal(SwipeDirection.UP, at(60, 60, true));
        Assert.Equal(SwipeDirection.LEFT, at(-80, 0, true));
        // Releasing after a drag is not taken as a tap, and the frame after that reports ZERO.
        Assert.NotEqual(SwipeDirection.TAP, at(-80, 0, false));
        Assert.Equal(SwipeDirection.ZERO, at(0, 0, false));
        at(0, 0, true);
        // A 30-pixel drag does not count as a swipe, although the 60-pixel drag did; releasing
        // after it gives TAP.
        Assert.Equal(SwipeDirection.ZERO, at(30, 0, true));
        Assert.Equal(SwipeDirection.TAP, at(30, 0, false));

        // No key is released in this part, so each later assert also shows which result wins while
        // several keys are down.
        Input.SetKey(KeyCode.D, true);
        Assert.Equal(SwipeDirection.RIGHT, l_input.getSwipeDirectionPC());
        Input.SetKey(KeyCode.UpArrow, true);
        Assert.Equal(SwipeDirection.UP, l_input.getSwipeDirectionPC());
        Input.SetKey(KeyCode.Space, true);
        Assert.Equal(SwipeDirection.TAP, l_input.getSwipeDirectionPC());
        Assert.Equal(Vector2.left, SwipeDirection.getDirection(SwipeDirection.LEFT));
        // Direction values combine with |, and a combination maps to the zero vector rather than a
        // diagonal.
        Assert.Equal(Vector2.zero, SwipeDirection.getDirection(SwipeDirection.UP | SwipeDirection.LEFT));
    }

    [Fact]
    public void ApplicationCreatesOrLoadsTheSaveAndClampsTheCurrentLevel()
    {
        string l_dir = PlayerRun.NewDir();
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", l_dir);
        // A fresh folder with no save: one frame is enough for a save to be written with level 0
        // current and only level 0 of 14 unlocked.
        Host.HostProgram.Run(new string[0], new StringReader("frames 1"), new StringWriter());
        System.Text.Json.JsonElement l_saved = PlayerRun.SavedData(l_dir);
        Assert.Equal(0, l_saved.GetProperty("currentLevel").GetInt32());
        Assert.Equal(Enumerable.Range(0, 14).Select(i => i == 0), l_saved.GetProperty("levelData").EnumerateArray().Select(l => l.GetProperty("unlocked").GetBoolean()));

        // A save pointing at level 99 with nothing unlocked.
        l_dir = PlayerRun.Save(99, 0);
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", l_dir);
        Host.HostProgram.Run(new string[0], new StringReader("frames 1"), new StringWriter());
        ApplicationController l_app = Object.FindObjectOfType<ApplicationController>();
        // 99 is clamped to 13, the last of 14 levels, and level 0 comes back unlocked.
        Assert.Equal(13, l_app.levelData.getCurrentIndex());
        Assert.True(l_app.playerData.levelData[0].unlocked);
        // Level 5 is not unlocked in this save and is refused, while level 0 is accepted and
        // written to disk at once.
        l_app.setCurrentLevel(5);
        Assert.Equal(13, l_app.playerData.currentLevel);
        l_app.setCurrentLevel(0);
        Assert.Equal(0, l_app.levelData.getCurrentIndex());
        Assert.Equal(0, PlayerRun.SavedData(l_dir).GetProperty("currentLevel").GetInt32());
    }

    [Fact]
    public void StreamingLevelsReplaceInNaturalOrder()
    {
        // Names are compared with their digit runs taken as numbers, so 2 sorts before 10, both
        // with and without a prefix, and the names starting with digits sort before the lettered
        // ones.
        Assert.Equal(new[] { "1.json", "2.json", "10.json", "a2", "a10" }, new[] { "10.json", "a10", "2.json", "a2", "1.json" }.CustomSort());

        Engine.Reset();
        string l_dir = PlayerRun.NewDir();
        // ".8", "7.meta" and "notes.txt" end up dropped; only 9 to 12 load.
        foreach (string l_file in new[] { "10", "9", "12", "11", ".8", "7.meta" }) File.WriteAllText(Path.Combine(l_dir, l_file), "level " + l_file);
        File.WriteAllText(Path.Combine(l_dir, "notes.txt"), "none");
        Application.streamingAssetsPath = l_dir;
        LevelData l_data = new GameObject("levels").AddComponent<LevelData>();
        // Sets the private built-in list; the three built-in levels are replaced by the streaming
        // files, not added to.
        Host.Boot.set(l_data, "m_levels", new[] { "a", "b", "c" }.Select(t => new TextAsset(t)).ToList());
        l_data.m_loadLevelsFromStreamingAssets = true;
        l_data.initialize();
        // Reads only after half a second of engine time.
        Engine.RunSeconds(0.5f);
        Assert.Equal(new[] { "level 9", "level 10", "level 11", "level 12" },
            Enumerable.Range(0, l_data.getCount()).Select(i => { l_data.setCurrentLevel(i); return l_data.getCurrent(); }));
    }

    [Fact]
    public void GameServiceReportsOneTimeAchievementsOncePerSave()
    {
        string l_dir = PlayerRun.NewDir();
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", l_dir);
        StringWriter l_output = new StringWriter();
        Host.HostProgram.Run(new string[0], new StringReader("frames 2"), l_output);
        ApplicationController l_app = Object.FindObjectOfType<ApplicationController>();
        GameServiceController l_service = l_app.gameService;
        // Each one-time call is made twice; the expected list holds each report once. The crosses
        // check here comes before any cross is collected.
        for (int i = 0; i < 2; i++)
        {
            l_service.incrementUndoCount();
            l_service.incrementReviveCount();
            l_service.sharedContent();
            l_service.defeatPharaoh();
            l_service.unlockThanksAchievement();
            l_service.checkForAllCrossesCollected();
        }
        l_app.playerData.levelData.ForEach(l => l.crossCollected = true);
        l_service.checkForAllCrossesCollected();
        l_service.checkForAllCrossesCollected();
        // 99 and 199 report nothing; only reaching 100 and 200 reports the two kill achievements.
        l_app.playerData.vampireKillCount = 99;
        l_service.setVampireKillCountProgress();
        l_app.playerData.vampireKillCount = 100;
        l_service.setVampireKillCountProgress();
        l_app.playerData.zombieKillCount = 199;
        l_service.setMummyKillCountProgress();
        l_app.playerData.zombieKillCount = 200;
        l_service.setMummyKillCountProgress();
        string[] l_reports = l_output.ToString().Split('\n').Where(l => l.StartsWith("GameServices: achievement ")).ToArray();
        // The expected order follows the order of the calls, and TrimEnd drops a trailing '\r' on
        // platforms that end lines with "\r\n".
        Assert.Equal(new[] { "Undo", "Revive", "Share", "Pharaoh Slayer", "Thanks for Caring!", "All Crosses", "Slay 100 Vampires", "Mummy Slayer" }.Select(a => "GameServices: achievement " + a + " 100%"),
            l_reports.Select(l => l.TrimEnd('\r')));

        l_output = new StringWriter();
        // A second run on the same save folder, since GAME_DATA_DIR is unchanged, so the earlier
        // report is already stored in the save.
        Host.HostProgram.Run(new string[0], new StringReader("frames 2"), l_output);
        Object.FindObjectOfType<ApplicationController>().gameService.incrementUndoCount();
        Assert.DoesNotContain("achievement Undo", l_output.ToString());
    }

    [Fact]
    public void TurnLoopRunsItsStatesInOrder()
    {
        GameController l_game = PlayerRun.Boot(PlayerRun.ProbeLevel);
        List<GameStateDefinition> l_states = new List<GameStateDefinition> { l_game.stateController.current };
        // Holds the key for two frames, then releases it for the rest of 60 frames, and appends
        // each state change.
        System.Action<KeyCode> press = p_key =>
        {
            for (int i = 0; i < 60; i++)
            {
                Input.SetKey(p_key, i < 2);
                Engine.Frame();
                if (l_game.stateController.current != l_states.Last()) l_states.Add(l_game.stateController.current);
            }
        };
        GameStateDefinition I = GameStateDefinition.IDLE, B = GameStateDefinition.PRE_PLAYER_MOVE, P = GameStateDefinition.PLAYER_MOVE, E = GameStateDefinition.ENEMY_MOVE;

        press(KeyCode.D);
        Assert.Equal(new[] { I, B, P, E, I }, l_states);
        press(KeyCode.D); // steps over the pit's edge and falls a cell in a turn of its own
        Assert.Equal(new[] { I, B, P, E, I, B, P, E, B, P, E, I }, l_states);
        // From (1, 3), two steps right reach (3, 3), and the fall lands at (3, 2).
        Assert.Equal(new Vector2(3, 2), l_game.player.position);
        // Keeps only the last state, IDLE, so the next sequence starts from it.
        l_states.RemoveRange(0, l_states.Count - 1);
        press(KeyCode.Space); // the shot, then the reload turn
        Assert.Equal(new[] { I, B, P, E, I, B, P, E, I }, l_states);
    }

    [Fact]
    public void AStakeKillsAWalkerOneToFourCellsAwayBeforeItReachesTheHunter()
    {
        for (int l_gap = 0; l_gap < 4; l_gap++)
        {
            // 10 x 5, walls round it: the hunter at (1, 2) facing right, a walker facing him l_gap cells on.
            GameController l_game = PlayerRun.Boot("{\"level\":{\"name\":\"Probe\",\"width\":10,\"height\":5,\"startX\":1,\"startY\":2},\"layers\":{" +
                "\"tile\":\"TiledWallMC:11,-:8,TiledWallMC:2,-:8,TiledWallMC:2,-:7,ExitMC,TiledWallMC:11\",\"entity\":\"-:31,PlayerMC,-:" + l_gap +
                ",WalkerMC%,-:" + (17 - l_gap) + "\"},\"conn\":[],\"paths\":[]}");
            Walker l_walker = l_game.map.enemyEntities.OfType<Walker>().Single();
            // A two-frame press of Space, then 90 frames in all for the shot to resolve.
            for (int i = 0; i < 90; i++)
            {
                Input.SetKey(KeyCode.Space, i < 2);
                Engine.Frame();
            }
            Assert.False(l_walker.active, "walker " + (l_gap + 1) + " cells away");
            Assert.True(l_game.player.active, "walker " + (l_gap + 1) + " cells away");
        }
    }

    /// <summary>The script's reader; its first line is read once the player has reset the engine,
    /// and only then does the test's own p_first run (the store made to answer paid, say).</summary>
    class AfterResetScript : StringReader
    {
        /// <summary>
        /// The callback; it is cleared after the first read.
        /// </summary>
        System.Action m_first;
        public AfterResetScript(string p_script, System.Action p_first) : base(p_script.Replace(';', '\n')) { m_first = p_first; }
        public override string ReadLine()
        {
            // Runs the callback before the first line only; nulling it means later lines never run
            // it again.
            m_first?.Invoke();
            m_first = null;
            return base.ReadLine();
        }
    }

    [Fact]
    public void APaidRemoveAdsIsSavedHidesTheButtonAndStopsInterstitials()
    {
        string l_dir = PlayerRun.NewDir();
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", l_dir);
        StringWriter l_output = new StringWriter();
        // The store flag is static, so finally resets it to unpaid for the tests that follow, even
        // when the run throws.
        try
        {
            // Buys on the menu, shows the confirmation, wins levels 0 to 2, and tries the button
            // again after the first win.
            Host.HostProgram.Run(new string[0], new AfterResetScript(PlayerRun.Play + "click removeAdsButton;seconds 2.5;show;seconds 3;" +
                PlayerRun.Moves(PlayerRun.Solutions[0]) + "seconds 7;click removeAdsButton;" + PlayerRun.Moves(PlayerRun.Solutions[1]) + "seconds 7;" +
                PlayerRun.Moves(PlayerRun.Solutions[2]) + "seconds 7;show", () => EasyMobile.IAPManager.TestAnswersPaid = true), l_output);
        }
        finally
        {
            EasyMobile.IAPManager.TestAnswersPaid = false;
        }
        string l_text = l_output.ToString();
        Assert.Contains("Store: purchase RemoveAds paid", l_text);
        Assert.Contains("body: ads have now been removed.", PlayerRun.Shows(l_text)[0]);
        Assert.Contains("\"AdsRemoved\":\"true\"", File.ReadAllText(Path.Combine(l_dir, "playerprefs.json")).Replace(" ", ""));
        // The second click finds no button.
        PlayerRun.InOrder(l_text, "Gameplay/Win", "> click removeAdsButton", "not found: removeAdsButton", "Gameplay/Win", "Gameplay/Win");
        Assert.Contains("level: 3 Stake Step", PlayerRun.Shows(l_text)[1]);
        // The text from the first purchase line to the next one, or to the end if there is none,
        // contains no interstitial.
        Assert.DoesNotContain("Ads: interstitial", l_text.Split("Store: purchase")[1]);
    }

    [Fact]
    public void AReviveWithNoRewardedAdReadyRestartsTheLevel()
    {
        // The save has level 1 current and the first two levels unlocked.
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", PlayerRun.Save(1, 2));
        StringWriter l_output = new StringWriter();
        Host.HostProgram.Run(new string[0], new AfterResetScript(PlayerRun.Play + "swipe right;seconds 1;swipe right;seconds 3;click reviveButton;seconds 4;show",
            () => typeof(UnityEngine.Advertisements.Advertisement).GetField("s_initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false)), l_output);
        string l_text = l_output.ToString();
        PlayerRun.InOrder(l_text, "> click reviveButton", "Log: No Ad to show!", "view closed: ReviveMenu", "view opened: GameHud");
        string l_show = PlayerRun.Shows(l_text)[0];
        // The level has restarted: the hunter is back at (1, 3) and alive, with no undo points and
        // the turn loop idle.
        Assert.Contains("state: IDLE", l_show);
        Assert.Contains("player: (1,3) alive", l_show);
        Assert.Contains("undo: 0", l_show);
    }

    [Fact]
    public void APyramidLevelSizesThePyramidParallaxToTheLevel()
    {
        // Level 12 is current, with all 14 unlocked.
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", PlayerRun.Save(12, 14));
        Host.HostProgram.Run(new string[0], new StringReader(PlayerRun.Play.Replace(';', '\n')), new StringWriter());
        GameController l_game = Object.FindObjectOfType<GameController>();
        Assert.True(l_game.m_pyramidBackground.activeSelf);
        // The parallax sprite is two cells wider than the level.
        Assert.Equal((float)(l_game.map.level.width + 2), l_game.m_pyramidParallax.GetComponent<SpriteRenderer>().size.x);
    }

    [Fact]
    public void TheExitPopupOpenedTwiceRunsOneCallbackAClick()
    {
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", PlayerRun.NewDir());
        // Escape is pressed twice, so the confirmation popup opens twice.
        Host.HostProgram.Run(new string[0], new StringReader((PlayerRun.Menu + "key Escape;seconds 1;key Escape").Replace(';', '\n')), new StringWriter());
        Popup l_popup = field<Popup>(Object.FindObjectOfType<MainMenuView>(), "m_confirmationPopup");
        int l_closes = 0;
        // Counts calls to closeAction; the close button is then clicked once, and a single call is
        // expected.
        l_popup.closeAction += () => l_closes++;
        field<UnityEngine.UI.Button>(l_popup, "m_closeButton").onClick.Invoke();
        Assert.Equal(1, l_closes);
    }
}
