// The engine's part of the start: builds the scene that the game's scripts expect, as Unity would
// load it, with every field that they read set. Sprites and sounds are blank placeholders.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// The parent is set before activation. An object under an inactive parent keeps
    /// activeInHierarchy false even when it is itself active, so a canvas built inactive hides its
    /// whole subtree from Commands.Screen and from the click command.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        return gameObject;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new()
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A blank sprite that carries only its name, which is what Commands.Screen prints in brackets.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Numbering starts at 1: Arts("food_", 5) gives food_1 to food_5.
    /// </summary>
    static Sprite[] Arts(string prefix, int count) => Enumerable.Range(1, count).Select(i => Art(prefix + i)).ToArray();

    /// <summary>
    /// Each state tuple gives the state's name, its length, the state that follows it (null when
    /// none) and its events as (time, method name) pairs. Null events become an empty array, so an
    /// animator never has null events. Only the listed states are added to animator.states.
    /// </summary>
    static Animator Anim(GameObject gameObject, string defaultState = "idle", params (string name, float length, string next, (float, string)[] events)[] states)
    {
        var animator = gameObject.AddComponent<Animator>();
        animator.defaultState = defaultState;
        foreach (var s in states)
        {
            animator.states[s.name] = new Animator.State { length = s.length, next = s.next, events = s.events ?? new (float, string)[0] };
        }
        return animator;
    }

    /// <summary>
    /// The atlas gets one blank sprite per name, in the order given.
    /// </summary>
    static SpriteAtlas Atlas(params string[] names)
    {
        var atlas = new SpriteAtlas();
        atlas.sprites.AddRange(names.Select(Art));
        return atlas;
    }

    // Each canvas fits itself to tall screens.
    static T Canvas<T>(string name, bool active) where T : Component, new()
    {
        var canvas = Obj(name, null, active);
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<CanvasMatch>();
        return canvas.AddComponent<T>();
    }

    /// <summary>
    /// The tip starts hidden. The out parameters let one call fill a canvas's text field and image
    /// field together, as at the game-over and rank canvases.
    /// </summary>
    static GameObject Tip(string name, Transform parent, out Text text, out Image image)
    {
        var tip = Obj(name, parent, false);
        text = Label("TipText", tip.transform);
        image = Add<Image>("TipImage", tip.transform);
        return tip;
    }

    public static GameController Build()
    {
        // The six avatar names H_1 to H_6, in this order, feed the rival's atlas, the name
        // dialog's selectors and the leaderboard's atlas.
        var avatars = Enumerable.Range(1, 6).Select(i => "H_" + i).ToArray();

        // The first AudioSource added here becomes the music source and the second the effects
        // source. Commands.Screen reads the music one through AudioManager.instance.
        var audio = Obj("AudioManager").AddComponent<AudioManager>();
        audio.bgmSource = audio.gameObject.AddComponent<AudioSource>();
        audio.effectSource = audio.gameObject.AddComponent<AudioSource>();
        audio.bgmMain = new AudioClip { name = "bgm_main" };
        audio.bgmGame = new AudioClip { name = "bgm_game" };
        audio.bgmGame1 = new AudioClip { name = "bgm_game_level15" };
        // AudioManager.PlayEffect looks clips up by these names, so a name missing from this list
        // plays nothing.
        audio.effectClips = new[] { "2", "3", "4", "5", "6", "7_1", "7_2", "7_3", "7_4", "7_5", "8_1", "8_2", "8_3", "10", "11", "12" }
            .Select(n => new AudioClip { name = n }).ToArray();

        // The ads start before the controller asks whether a video is ready.
        var ads = Obj("UnityAds").AddComponent<UnityAdsHelper>();
        var gc = Obj("GameController").AddComponent<GameController>();
        // This is the only RapidBlurEffect Build adds, so Commands.Screen's blur state is this
        // component's enabled flag.
        gc.gameObject.AddComponent<RapidBlurEffect>();
        gc.unityAds = ads;
        gc.ani_moveBg = Anim(Obj("MoveBg"), "idle", ("MoveBg_GameOver", 1, null, null), ("MoveBg_GameOver_Out", 1, null, null));

        // Start screen.
        var start = Canvas<CanvasStartCon>("CanvasStart", true);
        var st = start.transform;
        // The start canvas and the controller share one Animator. Its two transitions fire the
        // named methods at the listed times.
        start.animator = gc.ani_canvasStart = Anim(start.gameObject, "idle",
            ("C_Star_To_Game", 1, null, new[] { (0.1f, "EventPlayEffect1"), (0.5f, "EventPlayEffect2"), (0.9f, "EventPlayEffect3") }),
            ("C_Game_To_Start", 1, null, new[] { (0.1f, "EventPlayByeEffect") }));
        start.scoreText = Label("BestScore", st);
        start.catImage = Add<Image>("Cat", st);
        start.listCat_cn = Arts("cat_cn_", 3);
        start.listCat_en = Arts("cat_en_", 3);
        gc.startCon = start;
        gc.textCooker = Label("CookerSays", st);
        gc.btn_play = Add<Button>("BtnPlay", st);
        // Button listeners are the route by which "click BtnPlay" reaches the controller.
        gc.btn_play.onClick.AddListener(gc.OnClickStartGame);
        gc.ani_btn_rank = Anim(Obj("BtnRank", st));
        var music = Obj("BtnMusic", st);
        gc.ani_btn_music = Anim(music);
        gc.imageMusic = music.AddComponent<Image>();
        gc.musicSprites = new[] { Art("music_on"), Art("music_off") };
        gc.btnRename = Add<Button>("BtnRename", st);
        gc.btnRename.onClick.AddListener(gc.OnClickRename);
        gc.ani_btn_rename = Anim(gc.btnRename.gameObject);
        gc.obj_flag = Obj("Flag", st, false);
        Add<Image>("FlagImage", gc.obj_flag.transform).sprite = Art("flag");

        // The round's canvases.
        var game = Canvas<CanvasGameCon>("CanvasGame", false);
        var gt = game.transform;
        gc.canvas_game = game.gameObject;
        gc.gameCon = game;
        game.levelText = Label("Level", gt);
        game.comboText = Label("Combo", gt);
        game.ani_combo = Anim(game.comboText.gameObject);
        game.comboBigText = Label("ComboBig", gt);
        game.ani_bigCombo = Anim(game.comboBigText.gameObject);
        game.scoreText = Label("Score", gt);
        game.ani_score = Anim(game.scoreText.gameObject);
        game.ani_imageBg = Anim(Obj("Desk", gt));
        // Five queue markers per row, each labelled with a dot so Commands.Screen lists them while
        // they are active.
        game.teamNumTip1 = Enumerable.Range(1, 5).Select(i => Label("QueueA" + i, gt, "●").gameObject).ToArray();
        game.teamNumTip2 = Enumerable.Range(1, 5).Select(i => Label("QueueB" + i, gt, "●").gameObject).ToArray();

        var former = Add<FormerCon>("Former", gt, false);
        former.avatarAtlas = Atlas(avatars);
        former.rank = Label("RivalRank", former.transform);
        former.avatarImage = Add<Image>("RivalAvatar", former.transform);
        former.rolename = Label("RivalName", former.transform);
        former.score = Label("RivalScore", former.transform);
        gc.formerCon = former;

        var cd = Add<CDTimeAni>("CDTime", gt, false);
        // The countdown has a single state of length 3 that is also the default. It fires
        // EventEffect three times, then EventGo at time 1. The UnityEvent on the next lines
        // carries EventGo on to GameController.GameGoEvent.
        Anim(cd.gameObject, "CDTime", ("CDTime", 3, null, new[] { (0f, "EventEffect"), (1 / 3f, "EventEffect"), (2 / 3f, "EventEffect"), (1f, "EventGo") }));
        cd.eventGo = new UnityEvent();
        cd.eventGo.AddListener(gc.GameGoEvent);
        gc.objCDTime = cd.gameObject;

        var sprites = Canvas<GameSpriteCon>("CanvasGameMove", false);
        var mt = sprites.transform;
        gc.canvas_gameMove = sprites.gameObject;
        gc.spriteCon = sprites;
        sprites.moveStart = Obj("BeltStart", mt).transform;
        sprites.moveMid = Obj("BeltMiddle", mt).transform;
        sprites.moveEnd = Obj("BeltEnd", mt).transform;
        // The three belt points share y = -1 with the middle point halfway, so the quadratic
        // Bezier a dish rides is a straight line at even speed: B(t) = (1-t)²·(-3) + 2t(1-t)·0 +
        // t²·3 = 6t - 3.
        sprites.moveStart.position = new Vector2(-3, -1);
        sprites.moveMid.position = new Vector2(0, -1);
        sprites.moveEnd.position = new Vector2(3, -1);
        // 0 the spawn point, 1 the waiting spot, 2 to 6 the queue with 6 at the front, 7 the exit.
        float[] slotX = { -5, -3.5f, -2.5f, -1.5f, -0.5f, 0.5f, 1.5f, 5 };
        sprites.animalPosTran = slotX.Select((x, i) =>
        {
            var slot = Obj("Slot" + i, mt).transform;
            slot.position = new Vector2(x, 1);
            return slot;
        }).ToArray();
        sprites.tipArea = Add<Image>("HitWindow", mt);
        // The hit window sits under slot 6, the front of the queue (x = 1.5), at belt height -1.
        sprites.tipArea.transform.position = new Vector2(slotX[6], -1);
        sprites.tipArea.rectTransform.sizeDelta = new Vector2(60, 60);
        sprites.foodNum = 5;
        sprites.foofMoveTimeMin = 3;
        sprites.foofMoveTimeMax = 6;
        sprites.spriteDistanceMin = 0.8f;
        sprites.spriteDistanceMax = 1.5f;
        sprites.animalTimeMin = 2;
        sprites.animalTimeMax = 4;
        sprites.ani_cook_hand = Anim(Obj("CookerHand", mt));
        sprites.ani_tip = Anim(Obj("QueueWarning", mt));
        // Cooker_knees_in lasts 0.5 and then hands over to Cooker_knees_loop, which has no entry
        // in this animator.
        sprites.ani_cook = Anim(Obj("Cooker", mt), "Cooker_idle", ("Cooker_knees_in", 0.5f, "Cooker_knees_loop", null));
        sprites.obj_adsTip = Obj("AdsTip", mt, false);
        sprites.adsTodayTip = Label("AdsToday", sprites.obj_adsTip.transform);
        sprites.adsTotalTip = Label("AdsTotal", sprites.obj_adsTip.transform);

        var dish = Engine.Prefab("Dish");
        var food = dish.AddComponent<MoveSpriteCon>();
        food._renderer = dish.AddComponent<SpriteRenderer>();
        // MoveSpriteCon.UpdateType indexes foodSprites[_type - 1], so dish type 3 shows food_3 and
        // the types run from 1 to 5.
        food.foodSprites = Arts("food_", 5);
        // MoveSpriteCon.StartMove and StopActionMove call GetComponent<ActionBezier>() on the dish
        // itself, so the component must sit on the same object.
        dish.AddComponent<ActionBezier>();
        sprites.prefabSprite = dish;
        var animalPrefab = Engine.Prefab("Animal");
        var animal = animalPrefab.AddComponent<AnimalSpriteCon>();
        animal._renderer = animalPrefab.AddComponent<SpriteRenderer>();
        animal.moveSpeed = 4;
        // 5 types × 4 animations × 6 frames give 120 sprites, named like "animal2_3_04" with the
        // frame padded to two digits.
        animal.spriteAtlas = Atlas((from type in Enumerable.Range(1, 5) from ani in Enumerable.Range(1, 4) from frame in Enumerable.Range(1, 6)
                                    select string.Format("animal{0}_{1}_{2:D2}", type, ani, frame)).ToArray());
        sprites.prefabAniSprite = animalPrefab;
        var plate = Engine.Prefab("Plate");
        plate.AddComponent<ActionBezier>();
        plate.AddComponent<SpriteRenderer>().sprite = Art("plate");
        sprites.prefabPlateSprite = plate;
        sprites.textGradeCon = Add<TextGradeCon>("Grades", mt);
        sprites.textGradeCon.prefabGrade = Engine.Prefab("Grade");
        // TextGradeCon gets both the Image and the Animator from each pooled copy. grade_show is
        // the default state and the only one, so each copy plays it when activated.
        sprites.textGradeCon.prefabGrade.AddComponent<Image>();
        Anim(sprites.textGradeCon.prefabGrade, "grade_show", ("grade_show", 0.5f, null, null));
        // The order perfect, best, good matches GradeType, because ShowGrade indexes
        // gradeSprites[(int)_type]: best (1) shows grade_best.
        sprites.textGradeCon.gradeSprites = new[] { Art("grade_perfect"), Art("grade_best"), Art("grade_good") };

        // Game over, with the name dialog.
        var over = Canvas<CanvasGameOver>("CanvasGameOver", false);
        var ot = over.transform;
        gc.gameOverCon = over;
        over.scoreText = Label("FinalScore", ot);
        over.bestScore = Label("Best", ot);
        over.comboText = Label("MaxCombo", ot);
        over.levelText = Label("ReachedLevel", ot);
        over.bestImageRect = (RectTransform)Obj("BestImage", ot).transform;
        over.gameOver = Label("GameOverTitle", ot, "Game Over").gameObject;
        over.passState = Label("PassTitle", ot, "Passed!").gameObject;
        over.newScoreObj = Label("NewRecord", ot, "New record!").gameObject;
        // Here the tip's image goes into the field named textTip_cn.
        over.objTip = Tip("Tip", ot, out over.textTip, out over.textTip_cn);
        over.tipSprites = new[] { Art("tip_submit_success_cn"), Art("tip_submit_failure_cn") };
        gc.ani_btn_home = Anim(Obj("BtnHome", ot));
        gc.ani_btn_replay = Anim(Obj("BtnReplay", ot));
        gc.ani_btn_rank_over = Anim(Obj("BtnRankOver", ot));

        var name = Canvas<CanvasNameCon>("CanvasName", false);
        var nt = name.transform;
        // The game-over canvas and the controller both hold this same name dialog.
        over.nameCon = gc.canvasNameCon = name;
        name.inputName = Add<InputField>("NameInput", nt);
        // This listener is what reacts when the type command sets inputName.text.
        name.inputName.onValueChanged.AddListener(name.InputOnValueChange);
        name.inputText = Label("NameText", nt);
        name.btnSave = Add<Button>("BtnSave", nt);
        name.btnSave.onClick.AddListener(name.OnClickOk);
        // The selector labels follow the avatars' order, one per avatar.
        name.avatarSelectObj = avatars.Select(a => Label("Avatar" + a, nt, "selected " + a).gameObject).ToArray();
        name.eidtNameFinish = new UnityEvent();
        // The dialog has two finish events: eidtNameFinish returns to the game-over canvas, and
        // editRenameFinish returns to the controller.
        name.eidtNameFinish.AddListener(over.EditNameFinish);
        name.editRenameFinish = new UnityEvent();
        name.editRenameFinish.AddListener(gc.FinishRenname);

        // Leaderboard.
        var rank = Canvas<CanvasRankCon>("CanvasRank", false);
        var rt = rank.transform;
        gc.rankCon = rank;
        rank.viewTran = (RectTransform)Obj("View", rt).transform;
        rank.viewTran.sizeDelta = new Vector2(600, 600);
        rank.viewContent = (RectTransform)Obj("Content", rank.viewTran).transform;
        rank.loadTip = Label("Loading", rt, "Loading...").gameObject;
        rank.loadTip.SetActive(false);
        // The four background sprites and the four platform colours are listed in the same order.
        rank.itemBGSprite = Arts("rank_bg_", 4);
        rank.platformSpriteColor = new[] { new Color(1, 0.8f, 0), new Color(0.8f, 0.8f, 0.8f), new Color(0.8f, 0.5f, 0.2f), new Color(1, 1, 1) };
        rank.avatarAtlas = Atlas(avatars);
        rank.me_Number = Label("MyRank", rt);
        rank.me_name = Label("MyName", rt);
        rank.me_score = Label("MyScore", rt);
        rank.me_avatar = Add<Image>("MyAvatar", rt);
        rank.ani_update = Anim(Obj("BtnRefresh", rt));
        rank.objTip = Tip("Tip", rt, out rank.textTip, out rank.imageTip);
        rank.tipSprites = new[] { Art("tip_no_network_cn"), Art("tip_load_success_cn"), Art("tip_load_failure_cn") };
        // A row template whose children fill each field RankItemCon writes.
        var row = Engine.Prefab("RankRow").AddComponent<RankItemCon>();
        row.bgImage = Add<Image>("Background", row.transform);
        row.numberText = Label("Number", row.transform);
        row.nameText = Label("Name", row.transform);
        row.scoreText = Label("Score", row.transform);
        row.avatarImage = Add<Image>("Avatar", row.transform);
        row.platformImage = Add<Image>("Platform", row.transform);
        rank.pre_rankItem = row.gameObject;

        // Support purchase.
        var support = Canvas<CanvasSupport>("CanvasSupport", false);
        var su = support.transform;
        gc.canvasSupport = support;
        support.tipObj = Obj("Tip", su, false);
        support.tipIcons = Arts("support_thanks_", 4);
        // Both thanks images start hidden inside a tip that is itself hidden.
        support.tipIcon_cn = Add<Image>("ThanksCn", support.tipObj.transform, false);
        support.tipObj_cn = support.tipIcon_cn.gameObject;
        support.tipIcon_en = Add<Image>("ThanksEn", support.tipObj.transform, false);
        support.tipObj_en = support.tipIcon_en.gameObject;
        support.tip_fail = Label("Failure", support.tipObj.transform, "Purchase failed!").gameObject;
        support.tip_fail.SetActive(false);
        support.tipLoad = Label("Loading", su, "Loading...").gameObject;
        support.tipLoad.SetActive(false);

        // The guide, and the privacy notice shown at launch over the blurred start screen.
        gc.obj_Guid = Canvas<CanvasGuid>("CanvasGuide", false).gameObject;
        Label("GuideText", gc.obj_Guid.transform, "Tap when the dish the front animal wants is in the window.");
        // The privacy notice is a root object with no CanvasScaler, and it starts active.
        var privacy = Obj("Privacy");
        Label("PrivacyText", privacy.transform, "Privacy notice: we keep your name, avatar and scores for the leaderboard.");
        var ok = Add<Button>("PrivacyOK", privacy.transform);
        // The listeners run in the order added: the controller is told first, then the notice
        // hides.
        ok.onClick.AddListener(gc.FinishPrivacy);
        ok.onClick.AddListener(() => privacy.SetActive(false));
        return gc;
    }
}
