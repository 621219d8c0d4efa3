// The scenes the game loads by name: the two menu backdrops and the Game scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using Com.LuisPedroFonseca.ProCamera2D;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.Register("MainMenu", menu);
            SceneManager.Register("LevelSelection", menu);
            SceneManager.Register("Game", game);
        }

        // A sprite object (renderer + animation) named p_name under p_parent.
        static GameObject sprite(GameObject p_parent, string p_name, string p_clips = "")
        {
            SpriteRenderer l_renderer = Boot.child<SpriteRenderer>(p_parent, p_name);
            l_renderer.sprite = Prefabs.sprite(p_name, 128, 64);
            Prefabs.animation(l_renderer.gameObject, p_clips);
            return l_renderer.gameObject;
        }

        static GameObject group(GameObject p_parent, string p_name)
        {
            return Boot.child<Transform>(p_parent, p_name).gameObject;
        }

        // The menu backdrop: clouds, lightning, rain, moon, glow and the title's animation events.
        static void menu()
        {
            GameObject l_root = new GameObject("Menu");
            l_root.SetActive(false);
            sprite(l_root, "Clouds").AddComponent<CloudGUI>();
            sprite(l_root, "Lightening", "STRIKE").AddComponent<LighteningGUI>();
            Boot.set(sprite(l_root, "Rain").AddComponent<Rain>(), "m_speed", new Vector2(0.5f, -2f));
            Boot.set(sprite(l_root, "Moon").AddComponent<Moon>(), "m_camera", Camera.main);
            sprite(l_root, "Glow").AddComponent<Glow>();
            sprite(l_root, "Title").AddComponent<MainMenuAnimationEvents>();
            l_root.SetActive(true);
        }

        static void game()
        {
            GameObject l_camera = new GameObject("GameCamera");
            l_camera.AddComponent<Camera>();
            l_camera.AddComponent<ProCamera2D>();
            l_camera.AddComponent<ProCamera2DNumericBoundaries>();

            GameObject l_root = new GameObject("Game");
            l_root.SetActive(false);
            GameController l_game = l_root.AddComponent<GameController>();
            l_game.m_stateController = l_root.AddComponent<GameStateController>();
            l_game.m_map = Boot.child<MapController>(l_root, "Map");
            l_game.m_map.m_stakePrefab = Resources.Load<Transform>("Prefabs/playerMissile/StakeMC");
            l_game.m_map.m_fireballPrefab = Resources.Load<Transform>("Prefabs/enemyMissile/FireballMC");
            l_game.m_map.m_stakeEffectPrefab = Resources.Load<Transform>("Prefabs/effect/StakeEffect");
            Boot.set(l_game, "m_hudCrossPrefab", Resources.Load<Transform>("Prefabs/effect/HudCross"));

            l_game.m_victorianBackground = group(l_root, "VictorianBackground");
            l_game.m_victorianParallax = sprite(l_game.m_victorianBackground, "VictorianParallax").transform;
            l_game.m_cloud = l_game.m_victorianClouds = sprite(l_game.m_victorianBackground, "VictorianClouds").AddComponent<Cloud>();
            l_game.m_victorianBackgroundCameraAttachment = group(l_camera, "VictorianCameraAttachment");
            l_game.m_lightening = sprite(l_game.m_victorianBackgroundCameraAttachment, "Lightening", "STRIKE").AddComponent<Lightening>();
            l_game.m_labBackground = group(l_root, "LabBackground");
            l_game.m_labTiledRenderer = sprite(l_game.m_labBackground, "LabTiles").GetComponent<SpriteRenderer>();
            l_game.m_egyptBackground = group(l_root, "EgyptBackground");
            l_game.m_egyptTiledRenderer = sprite(l_game.m_egyptBackground, "EgyptTiles").GetComponent<SpriteRenderer>();
            l_game.m_pyramidBackground = group(l_root, "PyramidBackground");
            l_game.m_pyramidParallax = sprite(l_game.m_pyramidBackground, "PyramidParallax").transform;
            l_game.m_pyramidClouds = sprite(l_game.m_pyramidBackground, "PyramidClouds").AddComponent<Cloud>();
            l_game.m_pyramidBackgroundCameraAttachment = group(l_camera, "PyramidCameraAttachment");
            l_root.SetActive(true);
        }
    }
}
