/*
 * Builds the castle scene in code whenever a scene of this name is loaded. Prefabs are assembled
 * first and passed into one another: the popup into the monsters, the chest into the boss, the
 * arrow into the bow and the rock into the trebuchet, so each must exist before the one that uses
 * it. Then it builds the camera, the ground and the castle stages, and one "Managers" object that
 * holds every manager, with their cross references set by field name. Last come the event system,
 * the canvas and its buttons. IdleStart.Show later reads these managers back through
 * LevelManager's own GameObject.
 */
using System;
using System.Linq;
using DallaVo.IdleCastle.Enums;
using DallaVo.IdleCastle.Managers;
using DallaVo.IdleCastle.Views;
using DallaVo.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host.Idle
{
    /// <summary>
    /// The castle scene (the idle start's asset scene): the root "Managers" with the nine managers and their
    /// references, the castle stages with fortifications and hero slots, the prefabs (monsters, boss and its
    /// chest, hero, weapons, arrow, the player's projectile, trebuchet and its projectile, money popup), the
    /// colliders on the layers the code queries (10 monsters, 11 ground, 14 castle and pickups), the main camera,
    /// an event system and the game's own UI views. Art is left out: every object is a blank placeholder.
    /// </summary>
    public static class CastleScene
    {
        /// <summary>
        /// The key BuildScene is registered under, and also the asset scene name the bootstrap
        /// initialiser is given.
        /// </summary>
        public const string Name = "castle";
        /// <summary>
        /// Monster hitboxes go on 10 and the ground on 11; the keep and the reward chest's trigger
        /// go on 14.
        /// </summary>
        const int MonsterLayer = 10, GroundLayer = 11, CastleLayer = 14;

        public static void Register()
        {
            // Only registers the builder; nothing is created until a scene of this name is loaded.
            Engine.RegisterScene(Name, BuildScene);
        }

        /// <summary>A character: the agent at the root, a Character with hands, chest and head, and a child Animator.</summary>
        static GameObject Character<TAgent>(GameObject go, params object[] fields) where TAgent : ArmedAgent
        {
            // The Animator sits on the Body child, not the root, and Character's main field points
            // at it. The hand, chest and head points are fixed offsets from the root; for example,
            // the right hand is 0.4 m right, 1.2 m up and 0.3 m forward.
            var body = Obj("Body", go.transform);
            Add<Animator>(body);
            var character = Add<Character>(go, "main", body.transform,
                "characterLeftHand", Obj("LeftHand", go.transform, new Vector3(-0.4f, 1.2f, 0.3f)).transform,
                "characterRightHand", Obj("RightHand", go.transform, new Vector3(0.4f, 1.2f, 0.3f)).transform,
                "characterChest", Obj("Chest", go.transform, new Vector3(0f, 1.4f, 0f)).transform,
                "characterHead", Obj("Head", go.transform, new Vector3(0f, 1.9f, 0f)).transform);
            // Character is added first so it can be handed to the agent's baseCharacterInfo field;
            // fields carries the agent's own settings.
            var agent = Add<TAgent>(go, fields);
            Set(agent, "baseCharacterInfo", character);
            return go;
        }

        static GameObject MonsterPrefab<TMonster>(string name, GameObject popup, float scale, params object[] fields) where TMonster : Monster
        {
            return Prefab(name, go =>
            {
                // The hitbox child scales with the root, so the 1x2x1 box below spans 1.5x3x1.5 on
                // the giant (scale 1.5) and 2x4x2 on the boss (scale 2).
                go.transform.localScale = Vector3.one * scale;
                Box(Obj("Hitbox", go.transform, default, MonsterLayer), new Vector3(1f, 2f, 1f));
                // Every monster gets these defaults: 100 health, acceleration 5 and the shared
                // money popup as its value text.
                Character<TMonster>(go, "maxHealth", 100f, "acceleration", 5f, "turnSpeed", 0.2f, "valueTextPrefab", popup);
                // Reads fields as name/value pairs after the defaults, so they add to or override
                // them. A trailing name without a value is skipped because i + 1 must still be in
                // range; with three entries, only the first pair is set.
                for (int i = 0; i + 1 < fields.Length; i += 2) Set(go.GetComponent<TMonster>(), (string)fields[i], fields[i + 1]);
            });
        }

        static GameObject Projectile<TProjectile>(string name, float size, bool kinematic, params object[] fields) where TProjectile : Projectile
        {
            return Prefab(name, go =>
            {
                // Gravity is off for every projectile, and in this scene only the trebuchet rock
                // is made kinematic.
                var body = Add<Rigidbody>(go);
                body.useGravity = false;
                body.isKinematic = kinematic;
                go.AddComponent<SphereCollider>().radius = size;
                Add<TProjectile>(go, fields);
            });
        }

        static GameObject Weapon<TWeapon>(string name, Faction faction, Weapon.WeaponType type, float range, params object[] fields) where TWeapon : Weapon
        {
            return Prefab(name, go =>
            {
                // Every weapon starts with 100 damage and a right-hand grip. Extra pairs, such as
                // the bow's arrow prefab, are set after the component exists.
                Add<TWeapon>(go, "faction", faction, "weaponType", type, "weaponRange", range, "damage", 100f, "primaryHand", Hand.Right);
                for (int i = 0; i + 1 < fields.Length; i += 2) Set(go.GetComponent<TWeapon>(), (string)fields[i], fields[i + 1]);
            });
        }

        static void UpgradeButton<TButton>(string name, Transform parent, Vector2 position, Action action) where TButton : UpgradeButton
        {
            // view is still null when the lambda is built, but it is assigned below before any
            // click can run it. A press therefore tells the view first and then runs the game
            // action.
            TButton view = null;
            var button = UiButton(name, parent, position, () => { view.ButtonPressed(); action(); });
            // The cost label hangs 50 units below the button. The view gets the button's own
            // Image, the label and the button, with a starting cost of 100 and a multiple of 10.
            var cost = Add<Text>(Ui("Cost", button.transform, new Vector2(0f, -50f), new Vector2(200f, 40f)));
            view = Add<TButton>(button.gameObject, "cost", 100, "costIncreaseMultiple", 10, "costImage", button.GetComponent<Image>(),
                "costText", cost, "button", button, "availableColour", Color.white, "unavailableColour", new Color(0.5f, 0.5f, 0.5f));
        }

        static void BuildScene()
        {
            // Prefabs (assets: they get no messages until instantiated).
            var popup = Prefab("MoneyPopup", go =>
            {
                // The popup has its Animator on the root and writes into a TextMeshPro on a Text
                // child; AutoDestroy is given a 5 s delay.
                Add<Animator>(go);
                var text = Obj("Text", go.transform);
                Add<MoneyTextPopUp>(go, "textObject", text, "text", Add<TextMeshPro>(text));
                Add<AutoDestroy>(go, "delay", 5f);
            });
            var chest = Prefab("RewardChest", go =>
            {
                Add<Animator>(Obj("Model", go.transform));
                // A trigger: taps (raycasts) find it, arrows fly through it.
                Box(Obj("Collider", go.transform, default, CastleLayer), new Vector3(2f, 2f, 2f)).isTrigger = true;
                Add<RewardChest>(go);
            });
            // The three monster prefabs differ only in component type, scale (1, 1.5 and 2) and
            // the boss's chest pickup.
            var monster = MonsterPrefab<Monster>("Monster", popup, 1f);
            var special = MonsterPrefab<GiantMonster>("SpecialMonster", popup, 1.5f);
            var boss = MonsterPrefab<EnemyBoss>("Boss", popup, 2f, "pickups", chest);
            var arrow = Projectile<ArrowProjectile>("Arrow", 0.1f, false);
            var playerShot = Projectile<PlayerProjectile>("PlayerProjectile", 0.2f, false);
            var explosion = Prefab("Explosion", go => Add<AutoDestroy>(go, "delay", 1f));
            // The rock carries the explosion prefab, which is given a 1 s destroy delay, and an
            // effect radius of 5.
            var rock = Projectile<TrebuchetProjectile>("TrebuchetProjectile", 0.5f, true, "explosionParticles", explosion, "effectRadius", 5f);
            var undead = Weapon<MeleeWeapon>("UndeadClub", Faction.Undead, DallaVo.IdleCastle.Views.Weapon.WeaponType.Melee, 2f);
            // WeaponsManager receives these in the order club, bow, sword. The bow alone gets a
            // projectile, with range 60 against 2 and 3 for the melee weapons.
            var bow = Weapon<RangedWeapon>("Bow", Faction.Humans, DallaVo.IdleCastle.Views.Weapon.WeaponType.Ranged, 60f, "projectilePrefab", arrow);
            var sword = Weapon<MeleeWeapon>("Sword", Faction.Humans, DallaVo.IdleCastle.Views.Weapon.WeaponType.Melee, 3f);
            // The hero prefab is built with no weapon of its own, a sight range of 50 and the same
            // turn speed as the monsters.
            var hero = Prefab("Archer", go => Character<Hero>(go, "heroSightRange", 50f, "turnSpeed", 0.2f));
            var trebuchet = Prefab("Trebuchet", go =>
            {
                Add<Animator>(go);
                var arm = Obj("Arm", go.transform, new Vector3(0f, 3f, 0f));
                // The weight and the spawn point are children of the arm, so they follow its
                // rotation. The spawn point sits 3 m above the arm's pivot and 1 m forward;
                // IdleStart.Frame plays the release and reload for this Animator's trigger.
                Add<Trebuchet>(go, "projectilePrefab", rock, "arm", arm.transform, "weight", Obj("Weight", arm.transform).transform,
                    "projectileSpawnPoint", Obj("SpawnPoint", arm.transform, new Vector3(0f, 3f, 1f)).transform, "reloadTime", 1f, "faction", Faction.Humans);
            });

            // The world: camera, ground, castle.
            var camera = Obj("Main Camera", null, new Vector3(0f, 45f, -45f));
            // The MainCamera tag is what Camera.main finds, and IdleStart uses that to project
            // world points to the screen. The camera sits 45 m up and 45 m back, pitched 40° down.
            camera.tag = "MainCamera";
            camera.transform.rotation = Quaternion.Euler(40f, 0f, 0f);
            Add<Camera>(camera);
            var ground = Obj("Ground", null, default, GroundLayer);
            // The 1 m thick ground box is centred at y = -0.5, so its top face lies at y = 0, the
            // height of the spawn positions.
            ground.AddComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
            ground.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);

            var castle = Obj("Castle");
            Box(Obj("Keep", castle.transform, default, CastleLayer), new Vector3(16f, 6f, 16f));
            // Three stages, each with one fortification of two hero slots, give six slots in all.
            // Stage 0 is at the origin, and the later stages are placed 30 m below it.
            var stages = new CastleStage[3];
            for (int s = 0; s < stages.Length; s++)
            {
                var stage = Obj("Stage" + s, castle.transform, new Vector3(0f, s == 0 ? 0f : -30f, 0f));
                var fort = Obj("Fortification" + s, stage.transform);
                var slots = new Slot[2];
                for (int i = 0; i < slots.Length; i++)
                    slots[i] = Add<FortificationHeroSlot>(Obj("Slot" + i, fort.transform, new Vector3(i == 0 ? -5f + s : 5f - s, 9f, 6f - 3f * s)),
                        "slotType", Slot.SlotType.FortificationHero);
                stages[s] = Add<CastleStage>(stage, "fortifications", new[] { Add<Fortification>(fort, "slots", slots) });
            }

            // The managers.
            var managers = Obj("Managers");
            // Every manager is added to the one Managers object, which IdleStart.Show relies on to
            // find EnemyManager and HeroManager beside LevelManager.
            var level = Add<LevelManager>(managers);
            var wave = Add<WaveManager>(managers);
            var enemy = Add<EnemyManager>(managers);
            var weapons = Add<WeaponsManager>(managers, "weaponPrefabs", new[] { undead, bow, sword });
            var heroes = Add<HeroManager>(managers);
            var castleManager = Add<CastleManager>(managers);
            var bonus = Add<BonusManager>(managers);
            Add<InputManager>(managers);
            Add<Animator>(managers);
            Add<EnvironmentManager>(managers, "nightAmbient", new Color(0.1f, 0.1f, 0.3f), "dayAmbient", new Color(0.8f, 0.8f, 0.8f), "animationTime", 1f);
            level.waveManager = wave;
            Set(wave, "enemyManager", enemy);
            // The spawn-rate curve rises linearly from 0 at time 0 to 1 at time 0.5.
            Set(wave, "waveSpawnRate", AnimationCurve.Linear(0f, 0f, 0.5f, 1f));
            Set(enemy, "weaponsManager", weapons);
            Set(enemy, "waveManager", wave);
            // Three spawn points become child transforms of Managers: one straight ahead at z = 90
            // and two at x = ±60, z = 70. Their X and Z radii are set next.
            Set(enemy, "spawnPositions", new[] { new Vector3(0f, 0f, 90f), new Vector3(-60f, 0f, 70f), new Vector3(60f, 0f, 70f) }
                .Select((p, i) => Obj("Spawn" + i, managers.transform, p).transform).ToArray());
            Set(enemy, "spawnRadiusX", 10f);
            Set(enemy, "spawnRadiusZ", 5f);
            Set(enemy, "monsterPrefabs", new[] { monster });
            Set(enemy, "specialMonsterPrefabs", new[] { special });
            Set(enemy, "bossPrefabs", new[] { boss });
            Set(heroes, "castleManager", castleManager);
            Set(heroes, "weaponsManager", weapons);
            Set(heroes, "heroPrefabs", new[] { hero });
            Set(castleManager, "heroManager", heroes);
            Set(castleManager, "castleStages", stages);
            Set(bonus, "trebuchetPrefab", trebuchet);
            // Two bonus slots flank the castle at x = ±20; the trebuchet button below calls this
            // manager's SpawnTrebuchet.
            Set(bonus, "bonusSlots", new[] { Add<BonusSlot>(Obj("BonusSlotLeft", null, new Vector3(-20f, 0f, -5f))), Add<BonusSlot>(Obj("BonusSlotRight", null, new Vector3(20f, 0f, -5f))) });
            Set(bonus, "specialTargetingCentre", Obj("TargetingCentre", null, new Vector3(0f, 0f, 35f)).transform);
            // The player object stands 8 m up, just behind the origin, and is given the
            // PlayerProjectile prefab.
            Add<PlayerController>(Obj("Player", null, new Vector3(0f, 8f, -2f)), "projectilePrefab", playerShot);

            // The game's own UI.
            var eventSystem = Obj("EventSystem");
            // The EventSystem and its input module route pointer input to the UI, and the canvas's
            // GraphicRaycaster lets the buttons below be hit.
            Add<EventSystem>(eventSystem);
            Add<StandaloneInputModule>(eventSystem);
            var canvas = Obj("Canvas");
            canvas.AddComponent<RectTransform>();
            Add<Canvas>(canvas);
            Add<UnityEngine.UI.GraphicRaycaster>(canvas);
            Add<CurrencyView>(canvas, "currencyText", Add<Text>(Ui("Currency", canvas.transform, new Vector2(-400f, -60f), new Vector2(240f, 80f))));
            var status = Ui("WaveStatus", canvas.transform, new Vector2(0f, -60f), new Vector2(400f, 80f));
            Add<Animator>(status);
            Add<WaveStatusUI>(status, "fillBar", Add<DallaVoImage>(Ui("Fill", status.transform, Vector2.zero, new Vector2(400f, 40f))),
                "skullIcon", Ui("Skull", status.transform, Vector2.zero, new Vector2(40f, 40f)).GetComponent<RectTransform>(),
                "waveBarText", Add<TextMeshProUGUI>(Ui("Text", status.transform, Vector2.zero, new Vector2(400f, 40f))));
            // The upgrade menu starts hidden: alpha 0, not interactable and not blocking raycasts.
            // Its CanvasGroup goes to the CanvasController, whose EnableUpgradeMenu the Close
            // button calls with false.
            var menu = Ui("UpgradeMenu", canvas.transform, new Vector2(0f, -1500f), new Vector2(1000f, 300f));
            var group = Add<CanvasGroup>(menu);
            group.alpha = 0f;
            group.interactable = group.blocksRaycasts = false;
            var controller = Add<CanvasController>(canvas, "upgradeMenu", group);
            // Each upgrade button calls its view's ButtonPressed first and then the manager
            // method: next castle stage or a new hero.
            UpgradeButton<CastleUpgradeButton>("CastleUpgradeButton", menu.transform, new Vector2(-300f, 0f), castleManager.NextCastleStage);
            UpgradeButton<SpawnHeroUpgradeButton>("SpawnHeroButton", menu.transform, new Vector2(0f, 0f), heroes.CreateNewHero);
            UiButton("CloseButton", menu.transform, new Vector2(300f, 0f), () => controller.EnableUpgradeMenu(false));
            // The fever and trebuchet buttons sit directly on the canvas, low on either side,
            // outside the hidden menu.
            UiButton("FeverButton", canvas.transform, new Vector2(-400f, -1800f), level.FeverMode);
            UiButton("TrebuchetButton", canvas.transform, new Vector2(400f, -1800f), bonus.SpawnTrebuchet);
        }
    }
}
