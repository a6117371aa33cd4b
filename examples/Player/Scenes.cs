/*
 * Builds the boot objects, pooled prefabs and the four scenes' object trees entirely in code, so a
 * scene's contents are whatever these methods create. Component settings are passed to Add as
 * alternating field-name and value pairs, and nested object arrays stand for serialized
 * sub-objects or list entries. Boot runs once and its root outlives scene loads, while UI,
 * Transition and Level rebuild their scene's canvas, navigation and controllers every time they
 * run. Objects are often created before the components that reference them, and creation order is
 * also the order the components wake in. Three small MonoBehaviours at the end record every text
 * an alert or floating-points label shows, in static lists that any scene can read.
 */
using System.Collections.Generic;
using System.Linq;
using MatchThree.Ads.Controllers;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.LocalizedTMProText.Controllers;
using MatchThree.Models;
using MatchThree.UI;
using MatchThree.UI.Behaviours;
using MatchThree.UI.Controllers;
using MatchThree.UI.Panels;
using MatchThree.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MatchThree.Player.Builder;
using T = ObjectPool.ObjectType;

namespace MatchThree.Player
{
    /// <summary>
    /// The scenes and prefabs as the Unity project holds them: the persistent boot objects, the pool's
    /// placeholder prefabs, and the scenes "UI", "Transition", "EndlessScene" and "BossScene".
    /// </summary>
    internal static class Scenes
    {
        /// <summary>
        /// Index order matters: Prefabs pairs each name with the pool type at the same index (so
        /// "purple" pairs with VIOLET_NOTE). The same strings are reused as the board's cell types,
        /// the type quests' types and the ColorConfig keys, so a rename must be made everywhere.
        /// </summary>
        private static readonly string[] Colours = { "red", "blue", "green", "yellow", "purple" };

        /// <summary>
        /// Each call makes a new clip object with only its name set, so two calls with the same
        /// name still give two distinct clips.
        /// </summary>
        private static AudioClip Clip(string name) => new AudioClip { name = name };

        /// <summary>The boot root, built once; SceneController keeps it (and so all of these) across loads.
        /// GameDataController (the saved battery saver) wakes before ScreenController, and it before ThreadController;
        /// MovableObjectsController, ObjectPool and FadeController before SceneController, whose Awake starts the preload.</summary>
        public static void Boot()
        {
            // Every controller below is a component on this one object, so Add order is also their
            // Awake order.
            var root = Go("Boot");
            Add<GameDataController>(root);
            Add<ScreenController>(root);
            Add<ThreadController>(root);
            Add<MovableObjectsController>(root);
            // The product ids must equal the codes that UI() gives to its IAPButtonBehaviour packs
            // ("starter_pack", "booster_pack", "whale_pack"), or those buttons find no matching
            // product.
            Add<MatchThreeProductSettings>(root, "products", new object[] {
                new object[] { "productId", "starter_pack", "price", 0.99f, "gold", 500, "powerUps", 3 },
                new object[] { "productId", "booster_pack", "price", 2.99f, "gold", 1500, "powerUps", 5 },
                new object[] { "productId", "whale_pack", "price", 9.99f, "gold", 5000, "powerUps", 10 } });
            Add<UnityIAPController>(root);
            Add<PlayFabController>(root);
            Add<FacebookController>(root);
            // One entry per AdPlacement value, built from the enum itself, so adding a placement
            // value adds a config automatically. Each entry splits between two networks with
            // weights 60 and 40, which sum to 100. Ids are the prefix plus the enum name, for
            // example "fan-" followed by that value's name.
            Add<AdsController>(root, "placementsConf", System.Enum.GetValues<AdsController.AdPlacement>().Select(p => (object)new object[] {
                "placement", p, "networkConfig", new object[] {
                    new object[] { "adNetwork", AdsController.AdNetwork.ADMOB, "androidPlacementId", "admob-" + p, "iosPlacementId", "admob-" + p, "weight", 60 },
                    new object[] { "adNetwork", AdsController.AdNetwork.FACEBOOK, "androidPlacementId", "fan-" + p, "iosPlacementId", "fan-" + p, "weight", 40 } } }).ToArray());
            Add<ObjectTransferController>(root);
            Add<LevelDataController>(root, "levelsFile", Res("levels"), "bossLevelsFile", Res("boss_levels"));
            // Boards are drawn from 7–10 columns and 8–11 rows, with fill rate 0.4. Frozen may
            // appear up to 8 times and sets all four corner flags. Blocked may appear up to 2
            // times and sets only the two top flags, so its bottom flags keep their defaults.
            Add<EndlessLevelDataController>(root, "endlessLevelTime", 90, "columnRange", new Vector2Int(7, 10), "rowRange", new Vector2Int(8, 11), "fillRate", 0.4f,
                "typesInfo", new object[] {
                    new object[] { "typeName", "Frozen", "spawnChance", 0.2f, "subsequentSpawnChance", 0.5f, "maxAmount", 8, "spawnOnTopLeft", true, "spawnOnTopRight", true, "spawnOnBottomLeft", true, "spawnOnBottomRight", true },
                    new object[] { "typeName", "Blocked", "spawnChance", 0.05f, "subsequentSpawnChance", 0f, "maxAmount", 2, "spawnOnTopLeft", true, "spawnOnTopRight", true } });
            // Each source lives on its own child of the boot root, so the game, UI and loop
            // channels can play at the same time.
            AudioSource Source(string name) => Go(name, root).AddComponent<AudioSource>();
            // The loop source gets its clip here, before AudioController is added, so the clip is
            // already assigned when the controller wakes.
            var loop = Source("LoopSource");
            loop.clip = Clip("theme");
            Add<AudioController>(root, "gameSource", Source("GameSource"), "uiSource", Source("UISource"), "loopSource", loop,
                "notes", new[] { Clip("note_1"), Clip("note_2"), Clip("note_3") }, "iceBreak", Clip("ice_break"), "axisPowerUp", Clip("axis"),
                "bombPowerUp", Clip("bomb"), "typePowerUp", Clip("type"), "levelWon", Clip("won"), "levelFailed", Clip("failed"),
                "buttonClick", Clip("click"), "purchaseSuccess", Clip("purchase"), "powerUpSoundCooldown", 0.1f);
            Add<LocalizationDataController>(root, "file", Res("localization"));
            Add<SpritePool>(root);
            Add<FPSDisplay>(root);
            Add<ObjectPool>(root, "poolableInfo", Prefabs());
            // The overlay image sits under its own Canvas child, and that child is created before
            // FadeController so the controller receives an existing image.
            var fade = Go("FadeCanvas", root);
            fade.AddComponent<Canvas>();
            Add<FadeController>(root, "overlay", Img(fade, "Overlay"), "fadeDuration", 0.5f);
            // Added last, so every controller above has already woken when SceneController's Awake
            // runs.
            Add<SceneController>(root);
        }

        /// <summary>One blank placeholder prefab per pool type, cells named exactly after their type.</summary>
        private static object[] Prefabs()
        {
            // Collects one pool entry per call to Pool. Each entry is a prefab, its pool type and
            // its number of pre-made copies.
            var infos = new List<object>();
            // Every prefab is turned into a prefab object before it is recorded, so the pool only
            // ever receives prepared prefabs.
            void Pool(T type, int copies, GameObject prefab)
            {
                EngineHost.MakePrefab(prefab);
                infos.Add(new object[] { "prefab", prefab, "type", type, "copiesCount", copies });
            }
            // Builds a cell object around the given cell behaviour type. Note cells (powerUp true)
            // get an extra "PowerUp" child holding horizontal and vertical sprites. The special
            // cells (frozen, blocked, empty) pass false and have no such child.
            GameObject Cell<C>(string name, bool powerUp) where C : UnityCellBehaviour
            {
                var go = Go(name);
                Add<C>(go, "moveSpeed", 8f, "fallSpeed", 8f, "gravity", 0.5f);
                go.AddComponent<SpriteRenderer>();
                Animated(go, "SlideStart", "SlideEnd", "Fall", "Land", "Click", "PowerUpSpawn", "Death", "Destroy");
                // The hint loops until the next hint (every 5 s) or another clip replaces it.
                Clips(go, 5f, "Hint");
                if (powerUp)
                {
                    var child = Go("PowerUp", go);
                    child.AddComponent<PowerUpChildBehaviour>();
                    Animated(child, "horizontal", "vertical", "two_axis");
                    Go("Horizontal", child).AddComponent<SpriteRenderer>();
                    Go("Vertical", child).AddComponent<SpriteRenderer>();
                }
                return go;
            }
            // For pooled decorations that only need pooling and a sprite, such as backgrounds,
            // frames and the spawner.
            GameObject Plain(string name)
            {
                var go = Go(name);
                go.AddComponent<PoolableGameObject>();
                go.AddComponent<SpriteRenderer>();
                return go;
            }
            // Creates an object with one configured component; fields are name/value pairs as in
            // Add.
            GameObject With<C>(string name, params object[] fields) where C : Component
            {
                var go = Go(name);
                Add<C>(go, fields);
                return go;
            }

            var input = With<InputCellBehaviour>("InputCell");
            // A 1×1 collider on each input cell makes one grid unit clickable. The 90 pooled
            // copies are made up front.
            Add<BoxCollider2D>(input).size = Vector2.one;
            Pool(T.INPUT_CELL, 90, input);
            var colourTypes = new[] { T.RED_NOTE, T.BLUE_NOTE, T.GREEN_NOTE, T.YELLOW_NOTE, T.VIOLET_NOTE };
            // The loop runs over Colours.Length but indexes colourTypes, so both arrays must stay
            // the same length and order. At 30 copies each, the five colours pre-make 150 cells.
            for (int i = 0; i < Colours.Length; i++) Pool(colourTypes[i], 30, Cell<UnityCellBehaviour>(Colours[i], true));
            Pool(T.DEFAULT_NOTE, 10, Cell<UnityCellBehaviour>("default", true));
            Pool(T.COLORED, 5, Cell<UnityCellBehaviour>("colored", true));
            // RACCOON and PENGUIN use the item cell behaviour with prefab names "star" and
            // "circle", which differ from their type names.
            Pool(T.RACCOON, 4, Cell<UnityItemCellBehaviour>("star", true));
            Pool(T.PENGUIN, 4, Cell<UnityItemCellBehaviour>("circle", true));
            Pool(T.FROZEN, 10, Cell<UnitySpecialCellBehaviour>("frozen", false));
            Pool(T.BLOCKED, 6, Cell<UnitySpecialCellBehaviour>("blocked", false));
            Pool(T.EMPTY, 6, Cell<UnitySpecialCellBehaviour>("empty", false));
            // The six background and frame types take their prefab names from the enum's own
            // names, at 50 copies each (300 in all).
            foreach (var t in new[] { T.CELL_BG_LIGHT, T.CELL_BG_DARK, T.CELL_FRAME_LEFT, T.CELL_FRAME_RIGHT, T.CELL_FRAME_TOP, T.CELL_FRAME_BOT })
                Pool(t, 50, Plain(t.ToString()));
            var spawner = Plain("CellSpawner");
            Add<CellSpawnerBehaviour>(spawner, "speed", 8f);
            Pool(T.CELL_SPAWNER, 12, spawner);
            // The trail direction is passed as a string name; the vertical and horizontal trails
            // differ only in that field.
            Pool(T.VERTICAL_MATCH_TRAIL, 5, With<MatchTrailBehaviour>("VerticalTrail", "direction", "VERTICAL"));
            Pool(T.HORIZONTAL_MATCH_TRAIL, 5, With<MatchTrailBehaviour>("HorizontalTrail", "direction", "HORIZONTAL"));
            Pool(T.BOMB_MATCH_TRAIL, 5, With<MatchBombTrailBehaviour>("BombTrail"));
            Pool(T.CELL_TYPE_MATCH_TRAIL, 5, With<MatchTypeTrailBehaviour>("TypeTrail"));
            // The points rise two cells in about a second while they fade.
            var floating = With<FloatingTextBehaviour>("FloatingText", "speed", 2f, "speedVariation", 0.5f);
            // The child "Text" carries PointsWatch, which is itself the TextMeshPro text
            // component. Any code that sets this label's text therefore goes through PointsWatch's
            // override and is recorded.
            var text = Go("Text", floating);
            text.AddComponent<PointsWatch>();
            text.AddComponent<FadingTextBehaviour>();
            Pool(T.FLOATING_TEXT, 10, floating);
            return infos.ToArray();
        }

        /// <summary>The menu: level map, level-selected panel, endless-locked, Facebook, in-app shop and settings.</summary>
        public static void UI()
        {
            // Nothing built here persists. The menu's navigation, input and panels are recreated
            // on every load of the scene.
            Cam();
            var canvas = UiRoot();
            var nav = Go("Navigation").AddComponent<NavigationButtonBehaviour>();
            Go("Input").AddComponent<InputController>();
            var tap = Btn(canvas, "TapToPlay", "tap_to_play", nav.TapToPlay);
            // This listener is added after the one passed to Btn, so the button hides itself after
            // TapToPlay has been called.
            tap.onClick.AddListener(() => tap.gameObject.SetActive(false));
            var shop = Btn(canvas, "Shop", "gold");
            Add<ShopButtonBehaviour>(shop.gameObject, "gold", Text(shop.gameObject, "Amount"));
            var shopAnim = Animated(shop.gameObject, "show", "hide");
            // InAppShopController is added only at the end of this method, so the lambda reads
            // Instance at click time rather than capturing it now.
            shop.onClick.AddListener(() => InAppShopController.Instance.HandleShopBtnClick());

            // Three pages of six level buttons (two rows of three); LevelPanelScroll recycles them.
            var map = Go("LevelMap", canvas);
            map.AddComponent<RectTransform>();
            var pages = new LevelPanelBehaviour[3];
            for (int p = 0; p < 3; p++)
            {
                var page = Go("Page", map);
                page.AddComponent<RectTransform>();
                // Pages sit one screen width apart around the centre. With p = 0, 1, 2 the x
                // positions are −W, 0 and +W, and the matching "page" values are −1, 0 and 1. That
                // gives eighteen buttons across the three pages.
                page.transform.localPosition = new Vector3((p - 1) * EngineHost.ScreenWidth, 0);
                for (int r = 0; r < 2; r++)
                {
                    var row = Go("Row", page);
                    for (int i = 0; i < 3; i++)
                    {
                        var b = Btn(row, "Level_btn", "");
                        // Each button's click handler is its own SelectLevelBtnBehaviour's
                        // OnClick, which is added in the same statement.
                        b.onClick.AddListener(b.gameObject.AddComponent<SelectLevelBtnBehaviour>().OnClick);
                        Img(b.gameObject, "Stars");
                        Img(b.gameObject, "Lock", "lock");
                        Text(b.gameObject, "Number");
                    }
                }
                pages[p] = Add<LevelPanelBehaviour>(page, "page", p - 1, "noStars", Sprite("stars_0"), "oneStar", Sprite("stars_1"),
                    "twoStars", Sprite("stars_2"), "threeStars", Sprite("stars_3"), "lockImg", Sprite("lock"));
            }
            // The scroll receives the pages in the same left, middle, right order as their x
            // positions, and gets an empty parallax list.
            Add<LevelPanelScroll>(map, "leftPanel", pages[0], "middlePanel", pages[1], "rightPanel", pages[2],
                "parallaxes", new UIParallaxBehaviour[0], "swipeSensitivity", 10);

            var menu = Go("Menu", canvas);
            Btn(menu, "Endless", "endless", nav.LoadEndlessLevel);
            var boss = Btn(menu, "Boss", "boss", nav.LoadBossLevel);
            var bossAnim = Animated(boss.gameObject, "show", "hide");
            Btn(menu, "Facebook", "login_facebook", nav.LoginWithFB);
            // The panel is created inactive, so the settings button's lambda is the only way it
            // opens.
            var settings = Go("SettingsPanel", canvas, false);
            Btn(menu, "Settings", null, () => settings.SetActive(true));
            Settings(settings);
            Btn(settings, "RateUs", "rate_us", nav.RateUs);
            Btn(settings, "MoreGames", "more_games", nav.MoreApps);
            CloseBtn(settings);

            // The level-selected panel fills itself in OnEnable from the chosen level.
            var mask = Img(canvas, "Mask", null, false).gameObject;
            var maskBehaviour = mask.AddComponent<MaskBehaviour>();
            // The mask gets a 0.25 s "Close" clip whose event calls OnWindowClosed, which ties the
            // mask's closing to the window it covers.
            mask.AddComponent<Animator>().AddClip("Close", 0.25f, new AnimationEvent("OnWindowClosed"));
            var selected = Go("LevelSelectedPanel", canvas, false);
            var title = Go("Title", selected);
            Text(title, "Label", "", "level");
            var number = Text(title, "Number");
            var best = Go("BestScore", selected);
            Text(best, "Label", "", "best_score");
            var bestScore = Text(best, "Score");
            var stars = Go("Stars", selected);
            // Three star slots, each an image with its own "Info" object. The count matches the
            // three open/closed sprite pairs below.
            var starUI = Enumerable.Range(0, 3).Select(_ => (object)new object[] { "star", Img(stars, "Star"), "starInfo", Go("Info", stars) }).ToArray();
            var goals = Go("Goals", selected);
            Text(goals, "Label", "", "goals");
            var scoreQuest = Go("ScoreQuest", selected);
            Text(scoreQuest, "Label", "", "score");
            var scoreTarget = Text(scoreQuest, "Target");
            var typeQuests = Go("TypeQuests", selected);
            // Three type-quest slots, matching the largest "howMany" (3) among the type quests
            // that Level() builds.
            var typeUI = Enumerable.Range(0, 3).Select(_ =>
            {
                var quest = Go("Quest", typeQuests);
                return (object)new object[] { "typeImage", Img(quest, "Icon"), "howMany", Text(quest, "Count") };
            }).ToArray();
            Add<LevelSelectedPanelBehaviour>(selected, "levelNumber", number, "score", bestScore, "scoreHolder", best, "imagesHolder", typeQuests,
                "sprites", Enumerable.Repeat((object)new object[] { "open", Sprite("star_open"), "closed", Sprite("star_closed") }, 3).ToArray(),
                "starsHolder", starUI, "scoreQuest", new object[] { "scoreHolder", scoreQuest, "score", scoreTarget }, "typeQuests", typeUI);
            Btn(selected, "Play", "play", nav.LoadStandardLevel);
            // Closing the selected-level panel also runs the mask's click handler, so the panel
            // and mask close through one path.
            CloseBtn(selected, maskBehaviour.OnClick);
            Add<LevelSelectedPanelController>(Go("LevelSelectedPanelController"), "panel", selected, "mask", mask);

            var locked = Go("EndlessLockedPanel", canvas, false);
            Text(locked, "Message", "", "endless_locked");
            CloseBtn(locked);
            Add<UIScenePanelsController>(Go("UIScenePanelsController"), "endlessLockedPanel", locked);

            var logout = Go("FacebookLogoutPanel", canvas, false);
            Text(logout, "Question", "", "logout_question");
            // The Logout button calls LogoutWithFB first and then hides its panel.
            Btn(logout, "Logout", "logout", nav.LogoutWithFB, () => logout.SetActive(false));
            CloseBtn(logout);
            Add<FacebookPanelController>(Go("FacebookPanelController"), "fbLogoutPanel", logout);

            // The in-app shop: IAPButtonBehaviour shows the price and buys on click.
            var shopMask = Img(canvas, "ShopMask", null, false).gameObject;
            var inApp = Go("InAppPanel", canvas, false);
            // Builds one shop button whose IAPButtonBehaviour code must match a productId from
            // Boot. The "Name" label is localized with that same code.
            void Pack(GameObject parent, string code)
            {
                var b = Btn(parent, code, "");
                Text(b.gameObject, "Price");
                Text(b.gameObject, "Name", "", code);
                Add<IAPButtonBehaviour>(b.gameObject, "code", code);
            }
            // The starter and whale panels start hidden and have their own animated windows. The
            // booster pack sits directly on the in-app panel, so it shows whenever the panel does.
            var starter = Go("StarterPack", inApp, false);
            Pack(starter, "starter_pack");
            var whale = Go("WhalePack", inApp, false);
            Pack(whale, "whale_pack");
            Pack(Go("BoosterPack", inApp), "booster_pack");
            // As with the shop button, Instance is looked up only when the button is clicked,
            // because the controller is added on the next line.
            Btn(inApp, "Close", null, () => InAppShopController.Instance.HideInAppPanel());
            Add<InAppShopController>(Go("InAppShopController"), "animatedInAppBtn", shopAnim, "animatedBossLevelBtn", bossAnim,
                "animatedInAppPanel", Window(inApp), "starterPackPanel", Window(starter), "whalePackPanel", Window(whale), "mask", shopMask);
        }

        /// <summary>A window animated in and out; the end of its "hide" clip leaves it hidden, as the art's keys do.</summary>
        private static UnityAnimationBehaviour Window(GameObject go)
        {
            // HideKey is added after the animation behaviour, so it comes later among the object's
            // components.
            var anim = Animated(go, "show", "hide");
            go.AddComponent<HideKey>();
            return anim;
        }

        /// <summary>Sound, music and battery-saver toggles (settings in the menu, pause in a level).</summary>
        private static void Settings(GameObject panel)
        {
            var sound = Btn(panel, "Sound", "sound");
            var music = Btn(panel, "Music", "music");
            // The sound and music buttons' own images are the toggle targets, so each toggle swaps
            // the sprite on the button the player tapped.
            var toggles = Add<PausePanelBehaviour>(panel, "noteSoundToggle", sound.GetComponent<Image>(), "soundOn", Sprite("sound_on"),
                "soundOff", Sprite("sound_off"), "loopSoundToggle", music.GetComponent<Image>(), "loopSoundOn", Sprite("music_on"),
                "loopSoundOff", Sprite("music_off"));
            // Listeners are wired only after PausePanelBehaviour exists, because they call its
            // methods. The same panel layout serves the menu's settings and the in-level pause.
            sound.onClick.AddListener(toggles.Mute);
            music.onClick.AddListener(toggles.MuteLoop);
            Btn(panel, "BatterySaver", "battery_saver", toggles.SaveBattery);
        }

        /// <summary>Between scenes: one random tip.</summary>
        public static void Transition()
        {
            Cam();
            var canvas = UiRoot();
            var tips = Go("Tips", canvas);
            // Enumerable.Range(1, 5) produces keys tip_1 to tip_5. All five tip objects share one
            // parent, and the controller receives their game objects rather than their texts.
            Add<TipsController>(Go("TipsController"), "tips", Enumerable.Range(1, 5).Select(i => Text(tips, "Tip", "", "tip_" + i).gameObject).ToArray());
            Text(canvas, "Loading", "", "loading");
        }

        /// <summary>The level scene (standard and endless; with the boss and laser for "BossScene").</summary>
        public static void Level(bool withBoss)
        {
            Cam();
            var canvas = UiRoot();
            var nav = Go("Navigation").AddComponent<NavigationButtonBehaviour>();
            // Creates a panel under the canvas, hidden at first, with a localized title. Every
            // end-of-level and shop panel below starts this way.
            GameObject Panel(string name, string code)
            {
                var panel = Go(name, canvas, false);
                Text(panel, "Title", "", code);
                return panel;
            }
            GameObject Row(GameObject parent, string name, string code)
            {
                var row = Go(name, parent);
                Text(row, "Label", "", code);
                return row;
            }

            var top = Go("Top", canvas);
            Text(Row(top, "Level", "level"), "Value").gameObject.AddComponent<LevelTextBehaviour>();
            var scoreText = Text(Row(top, "Score", "score"), "Value", "0");
            // The bar starts empty (fillAmount 0) at 600×40, and its three stars are children of
            // the bar itself.
            var bar = Img(top, "ScoreBar", "score_bar");
            bar.rectTransform.sizeDelta = new Vector2(600, 40);
            bar.fillAmount = 0;
            var barStars = Enumerable.Range(0, 3).Select(_ => Img(bar.gameObject, "Star")).ToArray();

            // Both the moves row and the time row start hidden. Each is handed to
            // ProgressController, which receives both panels, with power-up ratios of 5 and 10.
            var moves = Row(canvas, "Moves", "moves");
            moves.SetActive(false);
            var movesPanel = Add<MaxMovesProgressPanelBehaviour>(moves, "movesLeft", Text(moves, "Value"), "powerUpRatio", 5);
            moves.AddComponent<StretchableUIBehaviour>();
            var time = Row(canvas, "Time", "time");
            time.SetActive(false);
            var timePanel = Add<TimeProgressPanelBehaviour>(time, "timeLeft", Img(time, "Bar", "time_bar"), "powerUpRatio", 10);
            time.AddComponent<StretchableUIBehaviour>();

            // QuestsController picks the last panel that takes the first quest; the type panel comes last.
            var points = Row(canvas, "ScoreQuest", "goals");
            points.SetActive(false);
            var pointsPanel = Add<PointsQuestPanelBehaviour>(points, "pointsText", Text(points, "Target"));
            var types = Row(canvas, "Quests", "goals");
            types.SetActive(false);
            // Three quest slots, each pairing a "ToGo" text with the slot's own game object.
            var typesPanel = Add<CellTypeQuestPanelBehaviour>(types, "questsUI", Enumerable.Range(0, 3).Select(_ =>
            {
                var quest = Img(types, "Quest");
                return (object)new object[] { "toGo", Text(quest.gameObject, "ToGo"), "gameObject", quest.gameObject };
            }).ToArray());

            var difficulty = Go("Difficulty", canvas);
            var difficultyStars = Enumerable.Range(0, 3).Select(_ => Add<DifficultyStarBehaviour>(Img(difficulty, "Star").gameObject,
                "enabledSprite", Sprite("difficulty_on"), "disabledSprite", Sprite("difficulty_off"))).ToArray();

            var alerts = Go("Alerts", canvas);
            // Creates a hidden alert text with AlertWatch attached. AlertWatch's Update runs only
            // while the alert is active, so only texts that are actually shown get recorded.
            HintTextBehaviour Alert(string name)
            {
                var t = Text(alerts, name);
                t.gameObject.SetActive(false);
                t.gameObject.AddComponent<AlertWatch>();
                return t.gameObject.AddComponent<HintTextBehaviour>();
            }
            // Creates a hidden caption that DisappearingTextBehaviour shows for 1.5 s. It is used
            // for the streak texts and for the purchase-success message.
            DisappearingTextBehaviour Caption(GameObject parent, string name, string text, string code = null)
            {
                var t = Text(parent, name, text, code);
                t.gameObject.SetActive(false);
                return Add<DisappearingTextBehaviour>(t.gameObject, "showTime", 1.5f);
            }
            var streaks = Go("Streak", canvas);

            // The power-up bar: row, column, bomb and type, in that order.
            var powerUps = Go("PowerUps", canvas);
            var counts = new List<object>();
            // The same four power-ups, in the same order, are listed again for the shop offers, so
            // a new power-up must be added to both lists.
            foreach (var p in new[] { PowerUp.ROW, PowerUp.COLUMN, PowerUp.BOMB, PowerUp.TYPE })
            {
                var b = Btn(powerUps, p.ToString(), null);
                counts.Add(new object[] { "powerUp", p, "count", Text(b.gameObject, "Count") });
            }
            var pausePanel = Panel("PausePanel", "paused");
            // The pause button calls OnPause first and then shows the panel; Resume undoes both
            // steps in the same order.
            Btn(canvas, "Pause", null, nav.OnPause, () => pausePanel.SetActive(true));
            Settings(pausePanel);
            Btn(pausePanel, "Resume", "resume", nav.UnPause, () => pausePanel.SetActive(false));
            Btn(pausePanel, "Menu", "menu", nav.OnQuit);

            var shopPanel = Panel("PowerUpShopPanel", "power_up_shop");
            var failed = Go("NotEnoughGold", shopPanel, false);
            Text(failed, "Message", "", "not_enough_gold");
            CloseBtn(failed);
            // Each of the four offers is a hidden child with its own name and price text, and
            // every offer's powerUpPrice is 100.
            var shop = Add<PowerUpShopPanelBehaviour>(shopPanel, "gold", Text(Row(shopPanel, "Gold", "gold"), "Amount"),
                "purchaseSuccessful", Caption(shopPanel, "Success", "", "purchase_success"), "purchaseFailedPanel", failed,
                "panelsConf", new[] { PowerUp.ROW, PowerUp.COLUMN, PowerUp.BOMB, PowerUp.TYPE }.Select(p =>
                {
                    var offer = Go(p + "Offer", shopPanel, false);
                    Text(offer, "Name", p.ToString());
                    return (object)new object[] { "powerUp", p, "shopPanel", offer, "priceText", Text(offer, "Price"), "powerUpPrice", 100 };
                }).ToArray());
            Btn(shopPanel, "Buy", "buy", shop.BuyPowerUp);
            // Closing the shop also unpauses the level.
            CloseBtn(shopPanel, nav.UnPause);

            // End-of-level panels.
            var mask = Img(canvas, "Mask", null, false).gameObject;
            var complete = Panel("LevelCompletePanel", "level_complete");
            var completeStars = Go("Stars", complete);
            // These fixed labels (+10, +20, +30) repeat the gold values in LevelController's
            // starsToGoldRatios, so changing a reward means editing both places.
            var bundles = new[] { "+10", "+20", "+30" }.Select(gold =>
            {
                var star = Go("Star", completeStars);
                return (object)new object[] { "earnedStar", Img(star, "Earned", "star_open").gameObject,
                    "closedStar", Img(star, "Closed", "star_closed").gameObject, "starText", Text(star, "Gold", gold).gameObject };
            }).ToArray();
            Add<LevelCompletePanel>(complete, "levelCompletedPanel", true, "mask", mask, "score", Text(Row(complete, "Score", "score"), "Value"),
                "gold", Text(Row(complete, "Gold", "gold"), "Value"), "stars", bundles);
            Btn(complete, "Next", "next", nav.OnNextLevel);
            Btn(complete, "Retry", "retry", nav.OnRestart);
            Btn(complete, "Menu", "menu", nav.OnQuit);
            var failedPanel = Panel("LevelFailedPanel", "level_failed");
            Add<MaskAwarePanelBehaviour>(failedPanel, "mask", mask);
            Btn(failedPanel, "Retry", "retry", nav.OnRestart);
            Btn(failedPanel, "Menu", "menu", nav.OnQuit);
            var reward = Panel("RewardPanel", "watch_video");
            Btn(reward, "WatchVideo", "watch_video", nav.RewardVideoClick);
            CloseBtn(reward);
            var continuePanel = Panel("ContinuePanel", "out_of_moves").AddComponent<ContinuePanelBehaviour>();
            // The argument 100 is fixed inside the lambda rather than read from any configuration.
            Btn(continuePanel.gameObject, "BuyMoves", "continue_offer", () => continuePanel.OnPurchaseMoves(100));
            Btn(continuePanel.gameObject, "WatchVideo", "watch_video", continuePanel.OnRewardMoves);
            Btn(continuePanel.gameObject, "Decline", null, continuePanel.OnClose);
            var endless = Panel("EndlessRewardPanel", "reward");
            // The two score ranges meet at 999 and 1000, so together they cover every score from 0
            // up with no gap.
            Add<EndlessLevelRewardPanelBehaviour>(endless, "rangeRatios", new object[] {
                    new object[] { "range", new Vector2Int(0, 999), "ratio", 20 }, new object[] { "range", new Vector2Int(1000, int.MaxValue), "ratio", 10 } },
                "scoreTxt", Text(Row(endless, "Score", "score"), "Value"), "goldTxt", Text(Row(endless, "Gold", "gold"), "Value"),
                "stars", Enumerable.Range(0, 3).Select(_ => Add<DifficultyStarBehaviour>(Img(endless, "Star").gameObject,
                    "enabledSprite", Sprite("difficulty_on"), "disabledSprite", Sprite("difficulty_off"))).ToArray(), "mask", mask);
            var ranking = Panel("RankingPanel", "ranking");
            // Five rank rows. The player's row uses the "you" sprite and the others get null.
            Add<EndlessLevelCompletePanelBehaviour>(ranking, "allRankEntries", Enumerable.Range(0, 5).Select(_ =>
            {
                var rank = Go("Rank", ranking);
                return Add<RankRecordUI>(rank, "rank", Text(rank, "Place"), "username", Text(rank, "Name"), "highscore", Text(rank, "Score"),
                    "background", Img(rank, "Background"), "playerBG", Sprite("you"), "othersBG", null);
            }).ToArray());
            Btn(ranking, "Menu", "menu", nav.OnQuit);
            // The ranking panel opens from the endless reward panel, and both have their own Menu
            // button.
            Btn(endless, "Ranking", "ranking", () => ranking.SetActive(true));
            Btn(endless, "Menu", "menu", nav.OnQuit);
            var tip = Panel("EndlessTip", "endless_unlocked");
            CloseBtn(tip);
            var bossReward = Panel("BossRewardPanel", "boss_defeated");
            Text(bossReward, "Reward", "", "boss_reward");
            var bossComplete = Panel("BossCompletePanel", "boss_defeated");
            var bossFailed = Panel("BossFailedPanel", "time_up");
            foreach (var panel in new[] { bossReward, bossComplete, bossFailed }) Btn(panel, "Menu", "menu", nav.OnQuit);

            // Controllers, in the order their Starts must run: quests and difficulty before the level,
            // the level before the board, the board before the score (and the boss).
            var c = Go("Controllers");
            // Applies the extra fields in `more` first, then sets the target range, difficulty,
            // mode and a reward of 10. The result is returned as the same QuestData object.
            QuestData Data(QuestData q, Quest.Difficulty d, int min, int max, LevelController.Mode mode, params object[] more) =>
                (QuestData)Set(Set(q, more), "targetRange", new Vector2Int(min, max), "difficulty", d, "availableForModes", new[] { mode }, "reward", 10);
            // The score quests run only in ENDLESS mode and their ranges meet end to end
            // (1000–2000, 2000–3500, 3500–5000). The type quests apply to ANY mode and their
            // ranges overlap, for example 10–16 and 15–25.
            Add<QuestsFactory>(c, "scoreQuests", new[] {
                    Data(new ScoreQuestData(), Quest.Difficulty.EASY, 1000, 2000, LevelController.Mode.ENDLESS),
                    Data(new ScoreQuestData(), Quest.Difficulty.MEDIUM, 2000, 3500, LevelController.Mode.ENDLESS),
                    Data(new ScoreQuestData(), Quest.Difficulty.HARD, 3500, 5000, LevelController.Mode.ENDLESS) },
                "typeQuests", new[] {
                    Data(new TypeQuestData(), Quest.Difficulty.EASY, 10, 16, LevelController.Mode.ANY, "types", Colours, "howMany", 2),
                    Data(new TypeQuestData(), Quest.Difficulty.MEDIUM, 15, 25, LevelController.Mode.ANY, "types", Colours, "howMany", 3),
                    Data(new TypeQuestData(), Quest.Difficulty.HARD, 25, 35, LevelController.Mode.ANY, "types", Colours, "howMany", 3) });
            Add<DifficultyController>(c, "stars", difficultyStars);
            // The keys must equal the strings in Colours; each maps to an opaque RGBA colour.
            Add<ColorConfig>(c, "typesToColor", new object[] {
                new object[] { "type", "red", "color", new Color32(230, 40, 40, 255) }, new object[] { "type", "blue", "color", new Color32(40, 90, 230, 255) },
                new object[] { "type", "green", "color", new Color32(40, 190, 70, 255) }, new object[] { "type", "yellow", "color", new Color32(240, 210, 40, 255) },
                new object[] { "type", "purple", "color", new Color32(150, 60, 200, 255) } });
            c.AddComponent<TimeController>();
            c.AddComponent<CellMatchController>();
            Add<ProgressController>(c, "maxMovesPanel", movesPanel, "timePanel", timePanel);
            // The order of this array decides which panel wins, so placing the type panel before
            // the points panel changes the choice.
            Add<QuestsController>(c, "questPanels", new QuestPanelBehaviour[] { pointsPanel, typesPanel });
            c.AddComponent<InputController>();
            Add<InfoTextController>(c, "mainInfoText", Alert("Main"), "questInfoText", Alert("Quest"), "debug", Alert("Debug"));
            Add<PowerUpPanelController>(c, "counts", counts.ToArray());
            Add<PowerUpShopPanelController>(c, "basePanel", shopPanel, "powerUpPanel", powerUps);
            Add<LadderGenerator>(c, "source", Res("ladder"));
            // The three star counts map to 10, 20 and 30 gold. Every result panel built above is
            // passed in here, including the boss panels, which exist in both scene variants.
            var level = Add<LevelController>(Go("LevelController"), "starsToGoldRatios", new object[] {
                    new object[] { "starCount", 1, "goldReward", 10 }, new object[] { "starCount", 2, "goldReward", 20 }, new object[] { "starCount", 3, "goldReward", 30 } },
                "levelCompletedPanel", complete, "levelFailedPanel", failedPanel, "rewardPanel", reward, "continuePanel", continuePanel,
                "endlessRewardPanel", endless, "endlessLevelTip", tip, "bossRewardPanel", bossReward, "bossLevelCompletePanel", bossComplete,
                "bossLevelFailedPanel", bossFailed);
            Add<MatchGridController>(Go("Board"), "cellTypes", Colours, "gridCenter", Vector2.zero);
            // Streak thresholds are listed from highest (300) down to lowest (90), each paired
            // with its own hidden caption.
            Add<ScoreController>(Go("ScoreController"), "stars", barStars, "progressImage", bar, "scoreText", scoreText, "streakToText", new object[] {
                new object[] { "threshold", 300, "streakText", Caption(streaks, "Amazing", "Amazing!") },
                new object[] { "threshold", 150, "streakText", Caption(streaks, "Great", "Great!") },
                new object[] { "threshold", 90, "streakText", Caption(streaks, "Good", "Good!") } });
            // Everything below exists only in the boss scene, so in other levels the
            // LevelController's boss and laser fields are never set.
            if (!withBoss) return;
            var boss = Go("Boss");
            Animated(boss, "spell", "hit", "death");
            var laser = Go("Laser");
            // The 0.5 s "hit" clip carries two events, HitBoss at time 0 and OnAnimationEnd with
            // "hit".
            laser.AddComponent<Animator>().AddClip("hit", 0.5f, new AnimationEvent("HitBoss", null, 0f), new AnimationEvent("OnAnimationEnd", "hit"));
            laser.AddComponent<UnityAnimationBehaviour>();
            // The boss and laser are assigned onto the LevelController that already exists. The
            // boss's maxHP of 3 is three times the laser's damage of 1.
            Set(level, "boss", Add<BossBehaviour>(boss, "castFrequency", 4, "cellsToDestroyRange", new Vector2Int(2, 4), "maxHP", 3f,
                    "spellSound", Clip("spell"), "deathSound", Clip("death"), "hitSound", Clip("hit")),
                "laser", Add<LaserBehaviour>(laser, "damage", 1, "laserHitSound", Clip("laser")));
        }
    }

    /// <summary>Stands for the keyframes of a placeholder "hide" clip: when it ends (after the scripts have
    /// heard OnAnimationEnd) its object is hidden.</summary>
    internal sealed class HideKey : MonoBehaviour
    {
        private void OnAnimationEnd(string state)
        {
            // Any state other than "hide" is ignored, so "show" and other clips leave the object
            // active.
            if (state == "hide") gameObject.SetActive(false);
        }
    }

    /// <summary>The player's eye on an alert that floats away within seconds: each text it shows is kept
    /// for the next screen printed.</summary>
    internal sealed class AlertWatch : MonoBehaviour
    {
        /// <summary>
        /// Static, so it collects texts across every alert instance and every scene load until
        /// something clears it.
        /// </summary>
        public static readonly List<string> Seen = new List<string>();
        private string shown;

        private void Update()
        {
            var text = GetComponent<TMP_Text>().text;
            // Each change of text is recorded once. Starting from null, a null text records
            // nothing, while an empty string counts as a change and is recorded.
            if (text != shown) Seen.Add(shown = text);
        }

        /// <summary>
        /// Resetting on disable means that if the alert is re-shown with the same text, that text
        /// is recorded again.
        /// </summary>
        private void OnDisable() => shown = null;
    }

    /// <summary>The floating points' text, with the player's eye on it: they rise and fade within a second, so
    /// each one shown is kept for the next screen printed.</summary>
    internal sealed class PointsWatch : TextMeshPro
    {
        /// <summary>
        /// Shared by every PointsWatch instance and kept across scene loads, the same way
        /// AlertWatch.Seen is.
        /// </summary>
        public static readonly List<string> Seen = new List<string>();

        public override string text
        {
            get => base.text;
            set
            {
                base.text = value;
                // Every non-empty assignment is recorded, repeats included, so setting the same
                // points twice adds two entries.
                if (!string.IsNullOrEmpty(value)) Seen.Add(value);
            }
        }
    }
}
