// The prefabs the game loads: the views (one child per serialized UI field) and the entities of the
// level files, plus the effects and markers the scripts hold. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Prefabs
    {
        const string WALKER = "~IDLE ~WALK ~MOVE ~FALL ~DEATH_DIVE DEATH";
        const string MISSILE = "~IDLE ~fire PIN PINNED DEATH";

        // Entity prefabs: path under Prefabs/ | root components | clips on the child renderer
        // ("~" loops, ":N" frames, default 4).
        static readonly string[] ENTITIES = {
            "tile/TiledWallMC|TiledWall|", "tile/LadderMC|Ladder|", "tile/LedgeMC|Ledge|", "tile/NoStakeWallMC|NoStakeWall|",
            "tile/WoodEntityMC|WoodEntity|", "tile/SpikesMC|Spikes|", "tile/FireTileMC|FireTile|~idle", "tile/WaterMC|Water|~idle:8",
            "tile/ExitMC|Exit|", "tile/DoorMC|Door|DOOR_CLOSED DOOR_CLOSED_STATIC DOOR_OPEN_RIGHT DOOR_OPEN_RIGHT_STATIC",
            "tile/TrapDoorMC|TrapDoor|OPEN CLOSE", "tile/TrapDoorSwitchMC|TrapDoorSwitch|OPEN CLOSE",
            "tile/StakeSwitchMC|TrapDoorSwitch StakeSwitch|OPEN CLOSE", "tile/HolyWaterJarMC|HolyWaterJar|OPEN CLOSE",
            "tile/SpawnWalkerMC|SpawnWalker|OPEN OPENED CLOSE CLOSED", "tile/ReflectorMC|ReflectorMC|~idle:16", "tile/SignMC|Sign|",
            "entity/PlayerMC|Player InputController|INTRO:6 FINISH:12 ~DEATH ~FALL ~JUMP ~IDLE0 ~IDLE1 ~WALK0 ~WALK1 ~CLIMB0 ~CLIMB1 ~CLIMB_IDLE0 ~CLIMB_IDLE1",
            "entity/CrateMC|Crate|", "entity/StatueMC|Crate|~idle break", "entity/BonusMC|Bonus|~IDLE",
            "entity/WalkerMC|Walker|" + WALKER, "entity/FastWalkerMC|FastWalker|" + WALKER,
            "entity/ReWalkerMC|ReWalker|" + WALKER + " REANIMATE_0 REANIMATE_1 REANIMATE_2 REANIMATE_3 REANIMATE_4",
            "entity/AcidWalkerMC|AcidWalker|~idle ~walk ~fall ~FALL ~deathDive death", "entity/FlyerMC|Flyer|~IDLE DEATH",
            "entity/GhostMC|Ghost|~IDLE", "entity/GolemMC|Golem|~idle ~walk ~blink", "entity/SkeletonMC|Skeleton|~idle ~idle-nohead pickup-head",
            "entity/MummyMC|Mummy|~idle death", "entity/KingMummyMC|KingMummy|~idle ~idle2 ~idle3 teleport-1 teleport-2 teleport-in death:80",
            "entity/ChaserMC|Chaser|~idle", "entity/VampireBrideMC|VampireBride|~idle2 death",
            "entity/FrankensteinMC|Frankenstein AudioSource|~idle ~charge ~shock death shock-prep transition-idle", "entity/GuillotineMC|Guillotine|~idle",
            "entity/BulletBlockMC|BulletBlock|~IDLE_R_L ~IDLE_U_D READY_1_R_L READY_2_R_L READY_1_U_D READY_2_U_D SHOOT_R_L SHOOT_U_D",
            "entity/QuicksandMC|Quicksand|~idle:8", "entity/PortcullisMC|Portcullis|", "entity/HolyWaterMC|HolyWater|~idle splash",
            "playerMissile/StakeMC|Missile|" + MISSILE, "enemyMissile/FireballMC|Missile|" + MISSILE,
        };

        static readonly Dictionary<string, Type> VIEWS = new Dictionary<string, Type> {
            { "IntroScreen", typeof(IntroView) }, { "MainMenu", typeof(MainMenuView) }, { "LevelSelection", typeof(LevelSelectionView) },
            { "GameHud", typeof(GameHud) }, { "LevelComplete", typeof(LevelCompleteMenu) }, { "LevelFailure", typeof(LevelFailedMenu) },
            { "PauseMenu", typeof(PauseMenu) }, { "EndGame", typeof(EndGameView) }, { "ReviveMenu", typeof(ReviveMenu) },
            { "Popup", typeof(Popup) }, { "GameServiceMenu", typeof(GameServiceMenu) }, { "LondonToEgyptTransition", typeof(LondonToEgyptTransition) },
        };

        // View parts that start hidden.
        static readonly string[] HIDDEN = { "settingsMenu", "confirmationPopup" };

        public static Sprite sprite(string p_name, int p_width = 32, int p_height = 32)
        {
            Sprite l_sprite = Sprite.Create(new Texture2D(p_width, p_height) { name = p_name }, new Rect(0, 0, p_width, p_height), new Vector2(0.5f, 0.5f));
            l_sprite.name = p_name;
            return l_sprite;
        }

        public static AudioClip clip(string p_name) { return AudioClip.Create(p_name, 44100, 1, 44100, false); }

        /// <summary>Adds a SpriteAnimation with blank clips: "~" loops, ":N" frames (default 4).</summary>
        public static SpriteAnimation animation(GameObject p_object, string p_clips)
        {
            SpriteAnimation l_animation = p_object.AddComponent<SpriteAnimation>();
            foreach (string l_clip in p_clips.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] l_parts = l_clip.TrimStart('~').Split(':');
                l_animation.m_animations.Add(new SpriteAnimationData { name = l_parts[0], loop = l_clip[0] == '~',
                    frames = Enumerable.Repeat(sprite(l_parts[0]), l_parts.Length > 1 ? int.Parse(l_parts[1]) : 4).ToArray() });
            }
            return l_animation;
        }

        // A sprite object: a child of p_parent, or (p_parent null) a prefab at Prefabs/effect/<name>.
        static GameObject part(GameObject p_parent, string p_name, string p_clips = null, int p_width = 32, int p_height = 32)
        {
            GameObject l_object = new GameObject(p_name);
            if (p_parent != null) l_object.transform.SetParent(p_parent.transform, false);
            else Resources.Register("Prefabs/effect/" + p_name, l_object);
            l_object.AddComponent<SpriteRenderer>().sprite = sprite(p_name, p_width, p_height);
            if (p_clips != null) animation(l_object, p_clips);
            return l_object;
        }

        public static void Register()
        {
            Engine.BuildingAssets = true;
            foreach (KeyValuePair<string, Type> l_view in VIEWS)
            {
                GameObject l_root = new GameObject(l_view.Key, typeof(RectTransform), typeof(CanvasGroup));
                Resources.Register("Views/" + l_view.Key, l_root);
                fill(l_root.AddComponent(l_view.Value));
            }
            Boot.set(Resources.Load<LondonToEgyptTransition>("Views/LondonToEgyptTransition"), "m_animationTime", 10f);

            foreach (string l_id in new[] { "BrickMC:32:32", "WindowMC:64:96", "TorchMC:32:64" })
            {
                string[] l_parts = l_id.Split(':');
                GameObject l_root = new GameObject(l_parts[0]);
                Resources.Register("Prefabs/background/" + l_parts[0], l_root);
                part(l_root, "sprite", null, int.Parse(l_parts[1]), int.Parse(l_parts[2]));
            }

            GameObject l_nodeMarker = part(null, "NodeMarker"), l_reflectEffect = part(null, "ReflectEffect", "explode");
            GameObject l_electricEffect = part(null, "ElectricEffect"), l_draculaDeath = part(null, "DraculaDeath");
            part(null, "StakeEffect");
            part(null, "HudCross");
            GameObject l_acidTile = part(null, "AcidTile", "drip");
            AcidTile l_acid = l_acidTile.AddComponent<AcidTile>();
            foreach (string l_side in new[] { "top", "bottom", "right", "left" }) Boot.set(l_acid, l_side + "Tile", Boot.child<Transform>(l_acidTile, l_side).gameObject);

            foreach (string l_row in ENTITIES)
            {
                string[] l_cells = l_row.Split('|');
                GameObject l_root = new GameObject(l_cells[0].Split('/')[1]);
                Resources.Register("Prefabs/" + l_cells[0], l_root);
                GameObject l_renderer = part(l_root, "renderer", l_cells[2]);
                Component l_entity = null;
                foreach (string l_type in l_cells[1].Split(' '))
                {
                    Component l_component = l_root.AddComponent(typeof(Entity).Assembly.GetType(l_type) ?? typeof(AudioSource).Assembly.GetType("UnityEngine." + l_type));
                    if (l_entity == null) l_entity = l_component;
                }
                switch (l_root.name)
                {
                    case "TiledWallMC": case "LadderMC":
                        Boot.set(l_entity, "tileId", l_root.name == "LadderMC" ? "ladder" : "wall");
                        foreach (string l_field in new[] { "m_topSprite", "m_middleSprite", "m_bottomSprite" }) Boot.set(l_entity, l_field, sprite(l_field));
                        break;
                    case "ExitMC":
                        Boot.set(l_entity, "m_alterLight", part(l_root, "alterLight").GetComponent<SpriteRenderer>());
                        Boot.set(l_entity, "m_lightParticles", hidden(part(l_root, "lightParticles", "")));
                        Boot.set(l_entity, "m_flameParticles", new[] { hidden(part(l_root, "flame0", "")), hidden(part(l_root, "flame1", "")) });
                        break;
                    case "SignMC": Boot.set(l_entity, "m_tutorialAnimator", part(l_root, "tutorial", "~tut1 ~turn-based ~tut2 ~tut3 ~quicksand").GetComponent<SpriteAnimation>()); break;
                    case "StakeSwitchMC": ((TrapDoorSwitch)l_entity).openWithStakes = true; break;
                    case "ReflectorMC": ((ReflectorMC)l_entity).m_reflectEffect = l_reflectEffect.GetComponent<SpriteAnimation>(); break;
                    case "PlayerMC": ((Player)l_entity).effectTarget = Boot.child<Transform>(l_root, "effectTarget"); break;
                    case "StatueMC": ((Crate)l_entity).m_isSwapStatue = true; break;
                    case "FastWalkerMC": Boot.set(l_entity, "m_ghosts", Enumerable.Range(0, 3).Select(i => part(l_root, "ghost" + i, WALKER).transform).ToList()); break;
                    case "AcidWalkerMC": ((AcidWalker)l_entity).acidTilePrefab = l_acidTile.transform; break;
                    case "FlyerMC": case "GhostMC": Boot.set(l_entity, "m_nodePrefab", l_nodeMarker.transform); break;
                    case "SkeletonMC": ((Skeleton)l_entity).m_skeletonHead = part(l_root, "head").transform; break;
                    case "ChaserMC": Boot.set(l_entity, "m_draculaDeathPrefab", l_draculaDeath.transform); break;
                    case "GuillotineMC":
                        Guillotine l_guillotine = (Guillotine)l_entity;
                        l_guillotine.m_blade = part(l_root, "blade").transform;
                        l_guillotine.m_middle = part(l_root, "middle").GetComponent<SpriteRenderer>();
                        l_guillotine.m_bottom = Boot.child<Transform>(l_root, "bottom");
                        break;
                    case "BulletBlockMC":
                        Boot.set(l_entity, "m_wall", Boot.child<Entity>(l_root, "wall"));
                        break;
                    case "PortcullisMC": Boot.set(l_entity, "m_portcullis", part(l_root, "portcullis").GetComponent<SpriteRenderer>()); break;
                    case "KingMummyMC": ((KingMummy)l_entity).m_fireOverlay = part(l_root, "fireOverlay").GetComponent<SpriteRenderer>(); break;
                    case "FrankensteinMC":
                        Frankenstein l_frank = (Frankenstein)l_entity;
                        l_frank.m_electricEffect = l_electricEffect.transform;
                        l_frank.m_audioSource = l_root.GetComponent<AudioSource>();
                        l_frank.m_audioSource.clip = clip("frankShock");
                        break;
                }
                if (l_entity is Mummy || l_entity is KingMummy || l_entity is VampireBride || l_entity is Frankenstein)
                {
                    FlashWhiteEffect l_flash = l_renderer.AddComponent<FlashWhiteEffect>();
                    l_flash.m_renderer = l_renderer.GetComponent<SpriteRenderer>();
                    l_flash.m_normalMat = new Material { name = "normal" };
                    l_flash.m_whiteMat = new Material { name = "white" };
                    Boot.set(l_entity, "m_flashWhiteEffect", l_flash);
                }
            }
            Engine.BuildingAssets = false;
        }

        static SpriteAnimation hidden(GameObject p_object)
        {
            p_object.SetActive(false);
            return p_object.GetComponent<SpriteAnimation>();
        }

        // One child per serialized UI field of p_owner, named after the field without "m_", with the
        // field's component type; nested views are filled the same way.
        static void fill(Component p_owner)
        {
            for (Type t = p_owner.GetType(); t.Assembly == typeof(View).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo l_field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type l_type = l_field.FieldType;
                    if (!(l_field.IsPublic || l_field.IsDefined(typeof(SerializeField))) || !(typeof(Component).IsAssignableFrom(l_type) || l_type == typeof(GameObject))) continue;
                    GameObject l_child = new GameObject(l_field.Name.Replace("m_", ""), typeof(RectTransform));
                    l_child.transform.SetParent(p_owner.transform, false);
                    if (l_type == typeof(Button)) l_child.AddComponent<Animator>();
                    if (l_type == typeof(RectTransform) || typeof(View).IsAssignableFrom(l_type)) l_child.AddComponent<CanvasGroup>();
                    else if (l_type.Assembly == typeof(View).Assembly) l_child.AddComponent<Button>();
                    object l_value = l_type == typeof(GameObject) ? l_child : (object)l_child.AddComponent(l_type);
                    l_field.SetValue(p_owner, l_value);
                    if (l_value is View) fill((View)l_value);
                    if (HIDDEN.Contains(l_child.name)) l_child.SetActive(false);
                }
            }
        }
    }
}
