/*
 * Assembles the battle scene in code. It creates the GameManager, BoardManager and BattleManager
 * objects, builds placeholder prefabs and the canvas UI, and links the three managers to each
 * other and to those objects. Build runs top to bottom for a reason: the prefabs come first
 * because the gem array, the two attack-effect arrays, the damage counter and the collection card
 * are handed to the board, the team and the enemies later. Click listeners added on the team and
 * enemy buttons call back into gm and bm. A gemType value doubles as the index into TypeColors,
 * the materials, the type icons and the attack-effect arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using B = Host.Build;

namespace Host
{
    /// <summary>
    /// The scene "GameScene" (the battle): GameManager, the 6x5 board with its gem prefabs, BattleManager with the
    /// team (five members and the ally), five enemies, the health bar and the battle's popups, under "CanvasUI".
    /// The managers and the main-menu UI live on in the DontDestroyOnLoad root of "MainMenu".
    /// </summary>
    public static class GameScene
    {
        /// <summary>The layer of the gems: the only one in GameManager.gameplayMask.</summary>
        public const int GemLayer = 8;

        /// <summary>Arrays indexed by gemType: water, earth, darkness, fire, light, heart, all, air.</summary>
        const int TypeCount = 8;

        /// <summary>
        /// One color per gemType index, 0 to 7. These colors tint the gem materials built in Build
        /// and are also handed to the board unchanged as GemColors.
        /// </summary>
        static readonly Color[] TypeColors =
        {
            new Color(0.2f, 0.5f, 1f, 1f), new Color(0.4f, 0.8f, 0.2f, 1f), new Color(0.5f, 0.2f, 0.7f, 1f),
            new Color(1f, 0.3f, 0.1f, 1f), new Color(1f, 0.9f, 0.3f, 1f), new Color(1f, 0.5f, 0.7f, 1f),
            new Color(1f, 1f, 1f, 1f), new Color(0.7f, 0.9f, 1f, 1f)
        };

        /// <summary>
        /// Each call creates a new set of scene objects and prefabs. It also adds one listener per
        /// team member and per enemy, and each listener captures that unit.
        /// </summary>
        public static void Build()
        {
            // Every UI object below hangs under this transform, directly or through a child.
            Transform canvas = B.Object("CanvasUI").transform;
            GameManager gm = B.Add<GameManager>("GameManager");
            BoardManager board = B.Add<BoardManager>("Board");
            BattleManager bm = B.Add<BattleManager>("BattleManager");

            // Prefabs and placeholder assets.
            Material[] materials = new Material[TypeCount];
            // All eight types get a material, "all" and "air" included, so materials[i] and
            // TypeColors[i] always describe the same gemType i.
            for (int i = 0; i < TypeCount; i++)
                materials[i] = new Material { name = "gem_" + (gemType)i, color = TypeColors[i] };
            // Only gemType values 0 to 5 get a gem prefab. That makes board.GemTypes six long,
            // while GemMaterials and GemColors are eight long.
            GameObject[] gems = new GameObject[6];
            for (int i = 0; i < gems.Length; i++)
                gems[i] = GemPrefab((gemType)i, materials[i]);
            // One prefab per gemType for each side. All six team units share teamFx, and all five
            // enemies share enemyFx.
            GameObject[] teamFx = AttackFx("TeamAttack_"), enemyFx = AttackFx("EnemyAttack_");
            GameObject damageCounter = B.Prefab("DamageCounter");
            damageCounter.AddComponent<Text>();
            GameObject card = B.Prefab("CollectionCard");
            card.AddComponent<Image>();
            // The card carries three motions: a z-axis spin, a move and a shrink from 1 to 0. All
            // three start disabled, so nothing animates until the card's script turns them on.
            ms_CollectionCard collection = card.AddComponent<ms_CollectionCard>();
            collection.spin = Off(card.AddComponent<SpinFor>());
            collection.spin.SpinSpeed = new Vector3(0f, 0f, 720f);
            collection.spin.AccelDuration = 0.2f;
            collection.move = Move(card);
            collection.scale = Scale(card, 1f, 0f, false, false);

            // GameManager: camera (one screen pixel = one world unit), sounds, timer and popups.
            Camera camera = B.Add<Camera>("GUICamera");
            // Unity cameras look along +z by default, so a camera at z = -10 has objects at z = 0
            // in front of it.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            gm.GUIcamera = camera;
            // 1 << 8 = 256, which sets only bit 8. A raycast with this mask can hit only objects
            // on GemLayer, and GemPrefab puts every gem there.
            gm.gameplayMask = 1 << GemLayer;
            // This reads the singleton at build time, so gm keeps whatever Instance holds at this
            // moment.
            gm.UNITmanager = UnitManager.Instance;
            gm.BOARDmanager = board;
            gm.BATTLEmanager = bm;
            gm._audioSource = gm.gameObject.AddComponent<AudioSource>();
            // Builds fifteen gameplay clips from the one prefix.
            gm._sfxGameplayClips = B.Clips("sfx_gameplay_", 15);
            gm.Overly_BoardFader = Fader("BoardFader", canvas);
            gm.tut_DemoScreen = B.Add<SpriteRenderer>("DemoScreen", canvas, false);
            gm.tut_skillMask = B.Object("SkillMask", canvas, false);
            gm.bttnPause = B.Object("PauseButton", canvas);
            gm.boardBlocker = B.Object("BoardBlocker", canvas, false);

            // The health bar is linked to bm here. It also parents the "Health" and "Timer"
            // objects, and the timer bar image sits inside "Timer".
            battle_HealthBar healthBar = B.Add<battle_HealthBar>("HealthBar", canvas);
            healthBar.BATTLEmanager = bm;
            gm.health = B.Object("Health", healthBar.transform);
            B.Fill(healthBar, gm.health.transform);
            gm.timer = B.Object("Timer", healthBar.transform, false);
            gm.game_timerBar = B.Image("TimerBar", gm.timer.transform);

            // The unit popup is stored on gm, and its Close button calls gm.CloseUnitViewing. The
            // leader-skill popup on the next lines is kept in no field and exists only in the
            // hierarchy.
            gm.Popup_ViewMember = B.Fill(B.Add<ms_vu_PopUp>("UnitPopup", canvas, false));
            B.Button("Close", gm.Popup_ViewMember.transform, gm.CloseUnitViewing);
            B.Fill(B.Add<ms_popUp_leaderSkill>("LeaderSkillPopup", canvas));

            // Board: parentObj is the board itself (origin, scale 1); ScaleGems scales its children to 146.
            board.GAMEmanager = gm;
            // Because parentObj is the board's own transform, anything the board parents there
            // lives in the board's local space.
            board.parentObj = board.transform;
            board.GemTypes = gems;
            board.GemColors = TypeColors;
            board.GemMaterials = materials;
            board.boardMat = new Material { name = "board", color = new Color(1f, 1f, 1f, 1f) };
            board.GemFx_norm = GemBreakFx("GemBreak");
            board.GemFx_chain = GemBreakFx("GemBreakChain");
            // The three board clips are used by position: 0 is the small pop, 1 the large pop, 2
            // the gem move.
            AudioClip[] boardClips = B.Clips("sfx_board_", 3);
            board.sfx_gemPop_sml = boardClips[0];
            board.sfx_gemPop_lrg = boardClips[1];
            board.sfx_gemMove = boardClips[2];
            // The combo display gets a particle child, a one-pass scale from 1 to 1.2 that starts
            // disabled, and a disabled MoveTo for its exit.
            comboScript combo = B.Fill(B.Add<comboScript>("Combo", canvas, false));
            combo.pEffect = B.Add<ParticleSystem>("Particles", combo.transform);
            combo.anm_scale = Scale(combo.gameObject, 1f, 1.2f, false, false);
            combo.exit = Move(combo.gameObject);
            board.fx_Combo = combo;
            // These two BoardManager fields are named by string instead of assigned directly. A
            // rename in BoardManager is therefore not caught by the compiler.
            B.Inspector(board, "m_boardSprite", B.Object("BoardSprite", canvas));
            B.Inspector(board, "m_hideButton", B.Button("BattleButton", canvas, board.ToggleBoard));

            // BattleManager: background, banners, sounds, team, enemies and the end-of-battle panels.
            bm.GAMEmanager = gm;
            bm.game_HealthBar = healthBar;
            bm.Background = B.Image("Background", canvas);
            bm.battle_background = bm.Background.transform;
            // The background's ScaleEffectBackground is pointed at the background's own transform.
            bm.Background.gameObject.AddComponent<ScaleEffectBackground>().selfTransf = bm.Background.transform;
            bm.uiText_Battles = B.Add<ms_helper_Banner>("BattleBanner", canvas, false);
            bm.uiText_Battles.background = bm.uiText_Battles.gameObject.AddComponent<Image>();
            bm.uiText_Battles.uiText = B.Text("Text", bm.uiText_Battles.transform);
            // The boss-wave component and ui_BossWave end up referring to the same object: the
            // component itself and its GameObject.
            bm.bossWaveEffect = B.Add<BossWaveEffects>("BossWave", canvas, false);
            bm.bossWaveEffect.bossBanner = B.Image("BossBanner", bm.bossWaveEffect.transform, false);
            bm.bossWaveEffect.bossFlash = B.Image("BossFlash", bm.bossWaveEffect.transform, false);
            bm.ui_BossWave = bm.bossWaveEffect.gameObject;
            bm.nextBattleEffectAnimator = B.Add<Animator>("NextBattleFog", canvas);
            // Eight type icons, one per gemType index, the same count as the materials.
            bm.icons_types = B.Sprites("icon_type_", TypeCount);
            bm.asource = bm.gameObject.AddComponent<AudioSource>();
            bm.music_player = B.Add<AudioSource>("Music", bm.transform);
            // Asks for a single clip and takes the only element.
            bm.musicStart = B.Clips("music_battleStart", 1)[0];
            bm.uiObj_GameState_Success = B.Object("Victory", canvas, false);
            bm.masterPortret = B.Image("MasterPortrait", bm.uiObj_GameState_Success.transform);
            bm.uiObj_GameState_Failure = B.Object("Defeat", canvas, false);
            // Both "Yes" buttons call CloseConfirm(1) and "No" calls CloseConfirm(0), so 1 means
            // yes and 0 means no for this call.
            bm.uiObj_GameState_Failure_YesButton = B.Button("Yes", bm.uiObj_GameState_Failure.transform, () => bm.CloseConfirm(1)).gameObject;
            bm.uiObj_ContinueBattle = B.Object("ContinueBattle", canvas, false);
            B.Button("Yes", bm.uiObj_ContinueBattle.transform, () => bm.CloseConfirm(1));
            B.Button("No", bm.uiObj_ContinueBattle.transform, () => bm.CloseConfirm(0));
            B.Fill(bm, canvas);

            // The team: five members (tag "Member") and the ally; BattleManager counts up to six of them.
            Transform team = B.Object("Team", canvas).transform;
            // Slots 0 to 4 hold the members "Member0" to "Member4", and slot 5 holds "Ally".
            bm.battle_teamUnits = new battle_TeamUnit[6];
            for (int i = 0; i < 6; i++)
            {
                // unit is declared inside the loop body. Each click listener below therefore
                // captures its own unit, not the last one built.
                battle_TeamUnit unit = B.Button(i < 5 ? "Member" + i : "Ally", team, null, false).gameObject.AddComponent<battle_TeamUnit>();
                // Only the five members are tagged, so a lookup by the "Member" tag finds five
                // objects and never the ally.
                if (i < 5)
                    unit.gameObject.tag = "Member";
                B.Fill(unit);
                unit.vfx_Skill = B.Object("SkillFx", unit.transform, false);
                unit.attackEffect = teamFx;
                // This adds a looping pulse from 1 to 1.1 that starts disabled. The returned
                // component is not stored; it stays on the unit's object.
                Scale(unit.gameObject, 1f, 1.1f, true, false);
                unit.GetComponent<Button>().onClick.AddListener(() => gm.ViewUnit_Member(unit));
                bm.battle_teamUnits[i] = unit;
            }
            // battle_Ally and battle_teamUnits[5] refer to the same unit.
            bm.battle_Ally = bm.battle_teamUnits[5];

            // The enemies (tag "Monster"), laid out by the group BattleManager switches on and off.
            bm.enemyLayoutGroup = B.Add<HorizontalLayoutGroup>("Enemies", canvas);
            // The layout group is switched off right after it is created; the enemies are placed
            // under its transform below.
            bm.enemyLayoutGroup.enabled = false;
            for (int i = 0; i < 5; i++)
            {
                // enemy is declared per iteration, so each ChooseTarget listener gets its own
                // enemy. ID i matches the enemy's index in battle_enemyUnits only if that list is
                // empty before the loop.
                battle_EnemyUnit enemy = B.Button("Enemy" + i, bm.enemyLayoutGroup.transform, null, false).gameObject.AddComponent<battle_EnemyUnit>();
                enemy.gameObject.tag = "Monster";
                enemy.ID = i;
                enemy.BATTLEmanager = bm;
                enemy.myTrans = enemy.transform;
                enemy.playerHealthBar = healthBar;
                B.Fill(enemy);
                Scale(enemy.Avatar.gameObject, 1f, 1.01f, true, true);
                Scale(enemy.uiObj_MovesTillAttack.gameObject, 1f, 1.2f, true, false);
                enemy.targetReticule = B.Object("Target", enemy.transform, false);
                enemy.objectsToHide = new[] { enemy.Avatar.gameObject, enemy.healthBar.gameObject, enemy.typeIcon.gameObject, enemy.uiObj_MovesTillAttack.gameObject };
                enemy.counterDamage = damageCounter;
                enemy.attackEffect = enemyFx;
                enemy.CollectionCard = card;
                enemy.anim_fade = Fader("Fade", enemy.transform);
                enemy.unitAnimator = enemy.gameObject.AddComponent<Animator>();
                // The state object belongs to bm and is anchored to the enemy's avatar.
                battle_EnemyState state = B.Add<battle_EnemyState>("State", enemy.transform);
                state.BATTLEmanager = bm;
                state.anchor = enemy.Avatar;
                B.Fill(state);
                enemy.GetComponent<Button>().onClick.AddListener(() => bm.ChooseTarget(enemy));
                bm.battle_enemyUnits.Add(enemy);
            }
        }

        /// <summary>A gem: tag "Gem" on the gems' layer, scale 146, a collider that does not reach its neighbours.</summary>
        static GameObject GemPrefab(gemType type, Material material)
        {
            // The collider is 0.5 × 0.6 × 1 in the gem's local units. At scale 146 that gives 73 ×
            // 87.6 × 146 world units, smaller than the gem's scaled size. GemScript is given the
            // gem's own transform, renderer and collider.
            GameObject gem = B.Prefab("Gem_" + type);
            gem.tag = "Gem";
            gem.layer = GemLayer;
            gem.transform.localScale = new Vector3(146f, 146f, 146f);
            BoxCollider collider = gem.AddComponent<BoxCollider>();
            collider.size = new Vector3(0.5f, 0.6f, 1f);
            MeshRenderer renderer = gem.AddComponent<MeshRenderer>();
            renderer.material = material;
            GemScript script = gem.AddComponent<GemScript>();
            script.Type = type;
            script.myTrans = gem.transform;
            script.myRenderer = renderer;
            script.myCollider = collider;
            return gem;
        }

        /// <summary>
        /// Each break effect is a particle system plus fxGemBreak. The board receives two of them,
        /// one for normal breaks and one for chains.
        /// </summary>
        static GameObject GemBreakFx(string name)
        {
            GameObject fx = B.Prefab(name);
            fx.AddComponent<ParticleSystem>();
            fx.AddComponent<fxGemBreak>();
            return fx;
        }

        /// <summary>
        /// Each prefab is named from the prefix and the name of gemType i, so fx[i] always belongs
        /// to type i.
        /// </summary>
        static GameObject[] AttackFx(string prefix)
        {
            GameObject[] fx = new GameObject[TypeCount];
            for (int i = 0; i < TypeCount; i++)
            {
                fx[i] = B.Prefab(prefix + (gemType)i);
                fx[i].AddComponent<attackEffect>();
            }
            return fx;
        }

        /// <summary>
        /// The fader is added on the image it fades and pointed at that same image.
        /// </summary>
        static uiFader Fader(string name, Transform parent)
        {
            Image image = B.Image(name, parent, false);
            uiFader fader = image.gameObject.AddComponent<uiFader>();
            fader.image = image;
            return fader;
        }

        /// <summary>
        /// Scales are uniform: for example, from 1 to 1.2 gives StartScale (1, 1, 1) and EndScale
        /// (1.2, 1.2, 1.2). The curve is linear, and looping and the enabled state are set by the
        /// caller.
        /// </summary>
        static ScaleTo Scale(GameObject go, float from, float to, bool loop, bool enabled)
        {
            ScaleTo scale = go.AddComponent<ScaleTo>();
            scale.Curve = Linear();
            scale.StartScale = new Vector3(from, from, from);
            scale.EndScale = new Vector3(to, to, to);
            scale.loop = loop;
            scale.enabled = enabled;
            return scale;
        }

        /// <summary>
        /// Returns a disabled MoveTo with a linear curve. Target and duration are left to whoever
        /// turns it on.
        /// </summary>
        static MoveTo Move(GameObject go)
        {
            MoveTo move = Off(go.AddComponent<MoveTo>());
            move.Curve = Linear();
            return move;
        }

        /// <summary>
        /// Returns the same instance it disabled, so a component can be added and switched off in
        /// one expression.
        /// </summary>
        static T Off<T>(T behaviour) where T : Behaviour
        {
            behaviour.enabled = false;
            return behaviour;
        }

        /// <summary>
        /// AnimationCurve.Linear builds a new curve running from (0, 0) to (1, 1) on every call, so
        /// no two components share a curve object.
        /// </summary>
        static AnimationCurve Linear()
        {
            return AnimationCurve.Linear(0f, 0f, 1f, 1f);
        }
    }
}
