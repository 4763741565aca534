/*
 * Builds each level's object tree in code, using one shared set of helpers. Build clears the
 * static toActivate list and calls the level's method. That method creates roots through Root,
 * which creates each root inactive and records it for activation unless told not to. Order
 * matters: PageManager comes first because View and UI store themselves on it, and UI must run
 * before anything looks up FirstBar, SecondBar or the hand tips. Go, Add and Image build children
 * with local positions and sizes. Tool stacks the drag, check and trigger components, and Wire
 * adds listeners by method name. Popups are registered with Resources under "PopUps/" rather than
 * returned as roots.
 */
using System.Collections.Generic;
using Bone2D;
using SoundTimeLinePlayer;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Each level's scene built in code: the objects, Inspector values and event wiring that the
    /// level's Unity scene and prefabs hold, in the names the scripts look up. The world's screen spans
    /// about x -10 to 10 and y -6 to 6; the canvas, GameUI, counts in pixels at 0.01 of a unit, 2000 by 1200.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Root fills this list during a Build call, so Build must set it before any level method
        /// runs.
        /// </summary>
        static List<GameObject> toActivate;

        /// <summary>Builds level N with every root inactive; returns the roots to activate (GameView waits for StartGame).</summary>
        public static List<GameObject> Build(int level)
        {
            // Each Build starts a new list, so roots from an earlier build are never returned
            // again.
            toActivate = new List<GameObject>();
            // A level outside 1 to 5 matches no case and returns an empty list; Program passes
            // only 1 to 5.
            switch (level)
            {
                case 1: Level1(); break;
                case 2: Level2(); break;
                case 3: Level3(); break;
                case 4: Level4(); break;
                case 5: Level5(); break;
            }
            return toActivate;
        }

        #region Level 1

        static void Level1()
        {
            // The page manager comes first, since View and UI register themselves on it.
            var pm = PageManager<Level1.LevelPageManager>();
            var view = View<Level1.GameViewController>(pm);
            var ui = UI<Level1.GameUIController>(pm);
            Transform bar = ui.transform.Find("FirstBar");

            // World position x 2, inside the view's container.
            var emma = Add<Armature>(view.container, "emma", 2, 0);
            emma.animations = new[] { "dance1", "dance2", "dance3", "dance4", "dance5", "idle" };
            view.mainArmature = emma;
            // Four display children, with clothes_0_0 active and the rest inactive.
            Slot(emma, "clothes_0", 4, 0);
            Slot(emma, "dress_0", 4, 0);
            // With shown left at -1, none of the three sleeve displays starts active.
            foreach (var sleeve in new[] { "sleeveL_0", "sleeveL_1_2", "sleeveR_0", "sleeveR_1_2" }) Slot(emma, sleeve, 3);
            Slot(emma, "shoesL_0", 4, 0);
            Slot(emma, "shoesR_0", 4, 0);
            Slot(emma, "ball_1", 1);
            Slot(emma, "ball_2", 1);
            // Targets are placed relative to emma and use the default size of 2, each with an
            // Arrow child one unit above.
            Target(emma, "ClothTarget", 0, 1);
            Target(emma, "DressTarget", 0, -1);
            Target(emma, "ShoeTarget", 0, -3.5f);
            Target(emma, "BallTarget", 2.5f, 0);

            // Each tuple holds an animation name, a sound path and a duration in seconds, added to
            // the timeline in this order.
            view.startStory = Story<Level1.LevelStartStory>(view, "StartStory", "emma", ("1", "Vo/01", 2), ("2", "Vo/02", 2), ("3", "Vo/03", 2));
            view.finishStory = Story<Level1.LevelFinishStory>(view, "FinishStory", "emma", ("25", "fly", 2), ("26", "bee", 2), ("27", "Vo/26", 2));
            // The finish story starts disabled and at zero scale; the start story keeps its
            // defaults.
            view.finishStory.enabled = false;
            view.finishStory.transform.localScale = Vector3.zero;

            var dance = Add<DanceController>(view, "Dance");
            // A y scale of 0 collapses the dance group to a line; Miss and btn below are also at
            // scale 0.
            dance.transform.localScale = new Vector3(1, 0, 1);
            Go(dance, "Miss", 0, 0, 0);
            Add<Image>(Go(dance, "Progress", 0, 5), "bar").fillAmount = 0;
            var btn = Go(dance, "btn", 0, 0, 0);
            Image(btn, "touch", 0, 0, 100, 100).gameObject.AddComponent<SpriteTouch>();
            Add<ParticleSystem>(btn, "particle");
            // GetComponentInChildren with true also finds the touch on an inactive child. That
            // same SpriteTouch is passed as the argument to OnBtnTouch.
            Wire(btn.GetComponentInChildren<SpriteTouch>(true).onDown, dance, "OnBtnTouch", btn.GetComponentInChildren<SpriteTouch>(true));
            // BtnGroup starts at 0.01 scale.
            Go(dance, "BtnGroup", 0, 0, 0.01f);
            view.danceController = dance;
            view.DanceFinishParticle = Add<ParticleSystem>(view, "DanceFinishParticle");

            // Bar tools sit in canvas pixels at y 400, 200, 0, -200 and -400. The first four each
            // name their target collider on emma.
            Wire(Tool(bar, "ClothTool", 0, 400, "ClothTarget").onHover, view, "OnTool1ClothHover");
            Wire(Tool(bar, "DressTool", 0, 200, "DressTarget").onHover, view, "OnTool2DressHover");
            Wire(Tool(bar, "ShoeTool", 0, 0, "ShoeTarget").onHover, view, "OnTool3ShoeHover");
            var ball = Tool(bar, "BallTool", 0, -200, "BallTarget");
            Wire(ball.onHover, view, "OnTool4BallHover");
            Wire(ball.onClick, view, "OnTool4BallClick");
            // Lock adds a small non-raycast "Lock" image at the tool's lower-right corner (50,
            // -50).
            Lock(ball);
            var danceTool = Tool(bar, "DanceTool", 0, -400);
            // DanceTool has no targets, and clickTool marks it as used by clicking.
            danceTool.GetComponent<UIToolCompleteCheck>().clickTool = true;
            Wire(danceTool.onHover, view, "OnTool5DanceHover");
            Wire(danceTool.onClick, view, "OnTool5DanceClick");
            Lock(danceTool);

            // Page names each new page by SecondBar's child count, so these three calls make
            // page0, page1 and page2 in this order.
            Page(ui, view, "OnChangeCloth", "OnClothConfirmed", 3);
            Page(ui, view, "OnChangeDress", "OnDressConfirmed", 3);
            Page(ui, view, "OnChangeShoe", "OnShoeConfirmed", 3);
            BallPopup();
        }

        /// <summary>The PopUps/BallPopup prefab: tape, rope, scissor, comb and spray around the ball.</summary>
        static void BallPopup()
        {
            // The popup prefab is registered but not added to the roots Build returns.
            var popup = Popup<BallPopup>("BallPopup");
            popup.ToolGroup = Go(popup, "ToolGroup", -700, 0).transform;
            // The two arrays pair up by index with tool1 to tool5. Each target name must match a
            // collider name created below exactly.
            string[] hovers = { "OnTapeHover", "OnRopeHover", "OnScissorHover", "OnCombHover", "OnTool5Hover" };
            string[] targets = { "TapeTarget", "RopeTarget", "ScissorTarget", "combTarget", "SprayTarget" };
            for (int i = 0; i < 5; i++)
            {
                // Tools stack at y 400, 200, 0, -200 and -400. Names start at tool1, which the
                // lookups below rely on.
                var tool = Tool(popup.ToolGroup, "tool" + (i + 1), 0, 400 - 200 * i, targets[i]);
                Wire(tool.onHover, popup, hovers[i]);
            }
            // Only tool1 starts with its touch enabled.
            popup.ToolGroup.Find("tool1").GetComponent<UIToolCompleteCheck>().touchEnable = true;
            popup.ToolGroup.Find("tool4").GetComponent<CollisionTriggerTool>().toolType = CollisionTriggerTool.ToolType.Rub;
            Add<ParticleSystem>(popup.ToolGroup.Find("tool5"), "spray");

            var slots = Go(popup, "slots", 200, 0);
            popup.TapeSlot1 = Add<Slot>(slots, "tape_1", -200, 300);
            // With withSelf set, Touch1 passes itself to OnTapeTouch, so the method can tell the
            // two tape touches apart.
            popup.Touch1 = TapTouch(popup.TapeSlot1, "Touch1", 0, 0, popup, "OnTapeTouch", true);
            // Touch1 starts inactive, while Touch2 stays active; TapTouch leaves both with
            // touchEnable off.
            popup.Touch1.gameObject.SetActive(false);
            Target(popup.TapeSlot1, "TapeTarget", 0, 0, 200);
            popup.TapeSlot2 = Add<Slot>(slots, "tape_2", 200, 300);
            popup.Touch2 = TapTouch(popup.TapeSlot2, "Touch2", 0, 0, popup, "OnTapeTouch", true);
            // This loop writes RopeSlots[0] to [8], so that array needs at least nine entries.
            // Each rope slot gets one display, and only rope_0's display starts active.
            for (int i = 0; i < 9; i++)
            {
                popup.RopeSlots[i] = Add<Slot>(slots, "rope_" + i);
                Go(popup.RopeSlots[i], "rope_" + i + "_0").SetActive(i == 0);
            }
            popup.BallSlot = Slot(popup, "ball", 4);
            Target(popup, "RopeTarget", 0, 100, 200);
            Target(popup, "ScissorTarget", 400, 100, 200);
            // RopeTouch calls OnTapeTouch as well, but passes no argument.
            popup.RopeTouch = TapTouch(popup, "RopeTouch", 200, -100, popup, "OnTapeTouch", false);
            popup.Rope2Touch = TapTouch(popup, "Rope2Touch", 400, -100, popup, "OnRope2Touch", false);
            // The ball image ignores raycasts and only hosts combTarget, a 200-pixel square.
            Target(Image(popup, "BallImage", 0, -300, 200, 200, false), "combTarget", 0, 0, 200);
            Target(popup, "SprayTarget", 400, -300, 200);
            popup.Line = Go(popup, "Line");
            popup.Line.SetActive(false);
            PopupTips(popup, out popup.handClickTip, out popup.handUITip, out popup.doneParticle);
            popup.smallParticle = Add<ParticleSystem>(popup, "smallParticle");
        }

        #endregion

        #region Level 2

        static void Level2()
        {
            var pm = PageManager<Level2.LevelPageManager>();
            var view = View<Level2.GameViewController>(pm);
            var ui = UI<Level2.GameUIController>(pm);
            Transform bar = ui.transform.Find("FirstBar");

            var alisa = Add<Armature>(view.container, "Lv2_alisa", -3, 0);
            // Each tuple is (slot, display count, shown index). For example, mouth has five
            // displays with index 1 active, and eyeshadow_1 has none active.
            foreach (var (slot, displays, shown) in new[] { ("mouth", 5, 1), ("eyeshadow_1", 3, -1), ("eyelash", 4, 0), ("pimple", 1, 0) }) Slot(alisa, slot, displays, shown);
            // WaterSlots and LotionSlots are written at 0 to 2, so each needs at least three
            // entries.
            for (int i = 0; i < 3; i++)
            {
                view.WaterSlots[i] = Slot(alisa, "water_" + i, 1, 0);
                view.LotionSlots[i] = Slot(alisa, "lotion_" + i, 1, 0);
            }
            view.WaterSlot = Slot(alisa, "water", 1, 0);
            view.LotionSlot = Slot(alisa, "lotion", 1, 0);
            // Both colours are set at once through the chained assignment.
            view.WaterSlot.color = view.LotionSlot.color = Color.clear;

            view.Face = Go(view, "Face", 3, 0).transform;
            Go(view.Face, "Mask").SetActive(false);
            // bigface starts at scale 0, and the UI keeps a reference to it as BigFace.
            var bigFace = Go(view.Face, "bigface", 0, 0, 0).transform;
            ui.BigFace = bigFace;
            var face = Add<Armature>(bigFace, "face");
            view.mainArmature = face;
            // Each entry is (slot name, display count, shown index, target name) for a slot on the
            // close-up face.
            var targets = new[] { ("mouth", 5, 1, "lipStickTarget"), ("eyeshadow_1", 3, -1, "eyeShadowTarget"), ("eyelash", 4, 0, "eyeLashTarget"),
                ("facial", 1, 0, "facialTarget"), ("pimple", 1, 0, "pimpleTarget"), ("water", 1, 0, "waterTarget"), ("lotion", 1, 0, "lotionTarget") };
            for (int i = 0; i < targets.Length; i++)
            {
                var (name, displays, shown, target) = targets[i];
                var slot = Slot(face, name, displays, shown);
                // The slots form a three-column grid. Columns i % 3 give x -0.015, 0 and 0.015,
                // and rows i / 3 give y 0.02, 0.005 and -0.01. For example, i = 4 (pimple) lands
                // at (0, 0.005), and i = 6 (lotion) at (-0.015, -0.01).
                slot.transform.localPosition = new Vector3(0.015f * (i % 3) - 0.015f, 0.02f - 0.015f * (i / 3));
                // These three slots start fully transparent.
                if (name == "facial" || name == "water" || name == "lotion") slot.color = Color.clear;
                // A target size of 0.012 is smaller than the grid step of 0.015, so neighbouring
                // target squares do not overlap.
                Target(slot, target, 0, 0, 0.012f);
            }
            var foams = Go(bigFace, "Foams").transform;
            // Six foams sit in two rows: x is -0.01, 0 or 0.01, and y is 0.01 for i < 3 and -0.01
            // otherwise. All start inactive.
            for (int i = 0; i < 6; i++) Go(foams, "foam" + i, 0.01f * (i % 3) - 0.01f, i < 3 ? 0.01f : -0.01f).SetActive(false);

            // Both world touches start with touchEnable off.
            view.HandTouch = Tap(view, "HandTouch", -3, -2, false, view, "OnHandTouch");
            view.FacialTouch = Tap(view, "FacialTouch", 3, -2, false, view, "OnFacialTouch");
            view.Water = Add<ParticleSystem>(view, "Water");
            view.startStory = Story<Level2.LevelStartStory>(view, "StartStory", "alisa", ("1", "Vo/31", 2), ("2", "Vo/32", 2), ("3", "Vo/33", 2));
            view.finishStory = Story<Level2.LevelFinishStory>(view, "FinishStory", "alisa", ("50", "Vo/47", 2), ("51", "Vo/48", 2));
            view.finishStory.enabled = false;
            view.finishStory.transform.localScale = Vector3.zero;

            var top = Go(ui, "Top", 0, 600);
            view.btnStore = (RectTransform)Image(top, "btnStore", 200, 60, 100, 100).transform;
            view.btnHome = (RectTransform)Image(top, "btnHome", 400, 60, 100, 100).transform;
            view.btnMoregame = (RectTransform)Image(top, "btnMoregame", 600, 60, 100, 100).transform;
            Add<ParticleSystem>(view.btnMoregame, "moregameParticle");

            // HandTool is the only tool on this bar with its touch enabled from the start.
            var hand = Tool(bar, "HandTool", 0, 450, "pimpleTarget");
            hand.GetComponent<UIToolCompleteCheck>().touchEnable = true;
            Wire(hand.onHover, view, "OnTool1HandHover");
            Add<Armature>(hand, "handArm");
            // CleanserTool has no target names. Its FoamTool sits on the same object as the check,
            // and its foams are the six created above.
            view.CleanserCheck = Tool(bar, "CleanserTool", 0, 300).GetComponent<UIToolCompleteCheck>();
            view.CleanserTool = view.CleanserCheck.gameObject.AddComponent<FoamTool>();
            view.CleanserTool.foams = foams;
            view.CleanserTool.radius = 1.5f;
            view.WashTool = Tool(bar, "WashTool", 0, 300).gameObject.AddComponent<FoamCleanTool>();
            view.WashTool.foams = foams;
            view.WashTool.radius = 1.5f;
            // names, hovers and tools pair up by index.
            string[] names = { "TonerTool", "LotionTool", "MaskTool" }, hovers = { "OnTool7WaterHover", "OnTool8LotionHover", "OnTool9FacialHover" };
            string[] tools = { "waterTarget", "lotionTarget", "facialTarget" };
            for (int i = 0; i < 3; i++)
            {
                var tool = Tool(bar, names[i], 0, 300, tools[i]);
                Wire(tool.onHover, view, hovers[i]);
                // Only TonerTool and LotionTool get armatures, named TonerArm and LotionArm
                // through the Replace.
                if (i < 2) Add<Armature>(tool, names[i].Replace("Tool", "Arm"));
                // view.Tools needs at least three entries.
                view.Tools[i] = tool.transform;
            }
            foreach (var hidden in new[] { "WashTool", "TonerTool", "LotionTool", "MaskTool" }) bar.Find(hidden).localScale = Vector3.zero;
            // The make-up tools sit at y 100, -50 and -200. Lipstick and mascara are rubbed, and
            // eyeshadow is dragged.
            view.LipstickCheck = MakeUpTool(bar, view, "LipstickTool", 100, "lipStickTarget", "OnTool3LipstickHover", "OnTool3LipstickClick", true);
            view.EyeshadowCheck = MakeUpTool(bar, view, "EyeshadowTool", -50, "eyeShadowTarget", "OnTool4EyeshadowHover", "OnTool4EyeshadowClick", false);
            view.MascaraCheck = MakeUpTool(bar, view, "MascaraTool", -200, "eyeLashTarget", "OnTool5MascaraHover", "OnTool5MascaraClick", true);

            // swatches adds bg and swatch images to each choice, loading sprites such as
            // "swatch/OnChangeLipstick0".
            Page(ui, view, "OnChangeLipstick", "OnLipstickConfirmed", 3, true);
            Page(ui, view, "OnChangeEyeshadow", "OnEyeshadowConfirmed", 3, true);
            Page(ui, view, "OnChangeMascara", "OnMascaraConfirmed", 3, true);
        }

        /// <summary>A make-up tool: a click opens its choices, then it is dragged (or rubbed) onto its target and shows the swatch.</summary>
        static UIToolCompleteCheck MakeUpTool(Transform bar, Object view, string name, float y, string target, string hover, string click, bool rub)
        {
            var tool = Tool(bar, name, 0, y, target);
            // Without rub, the tool keeps its default tool type.
            if (rub) tool.toolType = CollisionTriggerTool.ToolType.Rub;
            Wire(tool.onHover, view, hover);
            Wire(tool.onClick, view, click);
            // Display is decoration and does not take raycasts.
            Image(tool, "Display", 0, 0, 100, 100, false);
            var check = tool.GetComponent<UIToolCompleteCheck>();
            check.clickTool = true;
            return check;
        }

        #endregion

        #region Level 3

        static void Level3()
        {
            var pm = PageManager<Level3.LevelPageManager>();
            var view = View<Level3.GameViewController>(pm);
            var ui = UI<Level3.GameUIController>(pm);
            Transform bar = ui.transform.Find("FirstBar");

            var alisa = Add<Armature>(view.container, "alisa", 2, 0);
            view.mainArmature = alisa;
            // No method is given, so these touches get no listener here and start disabled.
            Tap(alisa, "fishTouch", -1.5f, -2, false);
            Tap(alisa, "facialTouch", 0, 2, false);
            // Every one of these slots starts with no display active.
            foreach (var (slot, displays, shown) in new[] { ("fish_1", 3, -1), ("fish_2", 3, -1), ("water_on1", 1, -1), ("water_on2", 1, -1), ("petal_front", 3, -1),
                ("petal_back", 3, -1), ("mask_face", 1, -1), ("nailR", 4, -1), ("nailL", 4, -1) }) Slot(alisa, slot, displays, shown);
            for (int i = 0; i < 4; i++) view.GlassSlots[i] = Slot(alisa, "glass_" + i, 1);
            // dirt shows its only display, and towelTarget sits one unit below it.
            Target(Slot(alisa, "dirt", 1, 0), "towelTarget", 0, -1);
            // The glass and petal targets hang on the container, not on a slot.
            Target(view.container, "glassTarget", 0, -2);
            Target(view.container, "petalTarget", 4, -2);

            view.startStory = Story<Level3.LevelStartStory>(view, "StartStory", "alisa", ("60", "Vo/55", 2), ("61", "Vo/56", 2));
            view.finishStory = Story<Level3.LevelFinishStory>(view, "FinishStory", "alisa", ("73", "Vo/66", 2), ("74", "Vo/67", 2), ("75", "Vo/68", 2));
            view.finishStory.enabled = false;
            view.finishStory.transform.localScale = Vector3.zero;

            Wire(Tool(bar, "GlassTool", 0, 400, "glassTarget").onHover, view, "OnTool1GlassHover");
            Wire(Tool(bar, "PetalTool", 0, 200, "petalTarget").onHover, view, "OnTool2PetalHover");
            ClickTool(bar, "MaskTool", 0, view, "OnTool3MaskHover", "OnTool3MaskClick");
            var towel = Tool(bar, "TowelTool", 0, -200, "towelTarget");
            towel.toolType = CollisionTriggerTool.ToolType.Rub;
            // This rub tool carries a sound path; other tools keep their defaults.
            towel.rubSound = "Sounds/towel";
            Wire(towel.onHover, view, "OnTool4TowelHover");
            // NailTool sits at y -400 and is locked.
            Lock(ClickTool(bar, "NailTool", -400, view, "OnTool5NailHover", "OnTool5NailClick"));

            Page(ui, view, "OnChangeFish", "OnFishConfirmed", 3);
            Page(ui, view, "OnChangeFlower", "OnFlowerConfirmed", 3);

            var mask = Popup<MaskPopup>("MaskPopup");
            // Both popup tools sit at x -700. Only the scissor starts with its touch enabled.
            mask.ScissorTool = Tool(mask, "ScissorTool", -700, 200, "packTarget").GetComponent<UIToolCompleteCheck>();
            mask.ScissorTool.touchEnable = true;
            Wire(mask.ScissorTool.GetComponent<CollisionTriggerTool>().onHover, mask, "OnScissorHover");
            mask.FacialTool = Tool(mask, "FacialTool", -700, -200, "faceTarget").GetComponent<UIToolCompleteCheck>();
            Wire(mask.FacialTool.GetComponent<CollisionTriggerTool>().onHover, mask, "OnFacialHover");
            // pack's first display is active. Slot places the slot at the origin of the shared
            // "slots" child, so it is moved afterwards.
            mask.FacialSlot1 = Slot(mask, "pack", 2, 0);
            mask.FacialSlot1.transform.localPosition = new Vector3(-200, 200);
            Target(mask.FacialSlot1, "packTarget", 0, 0, 200);
            mask.FacialSlot2 = Slot(mask, "facial", 3);
            mask.FacialSlot2.transform.localPosition = new Vector3(300, 0);
            Target(mask.FacialSlot2, "faceTarget", 0, 0, 200);
            mask.FacialTouch = TapTouch(mask, "FacialTouch", 300, -300, mask, "OnFacialTouch", false);
            PopupTips(mask, out mask.handClickTip, out mask.handUITip, out mask.doneParticle);
            // The click hint is placed on the facial touch's position.
            mask.handClickTip.localPosition = mask.FacialTouch.transform.localPosition;
            mask.smallParticle = Add<ParticleSystem>(mask, "smallParticle");

            var nail = Popup<NailPopup>("NailPopup");
            var nails = Go(nail, "Nails", -400, -300).transform;
            for (int i = 0; i < 4; i++)
            {
                // Nail choices sit at x 0 to 600 in Nails, which is offset by (-400, -300). Each
                // choice passes its own GameObject to OnChangeNail.
                var choice = Image(nails, "nail" + i, 200 * i, 0);
                Wire(choice.gameObject.AddComponent<SpriteTouch>().onDown, nail, "OnChangeNail", choice.gameObject);
            }
            nail.NailSlot = Slot(nail, "hand", 4);
            nail.FinishTouch = TapTouch(nail, "FinishBtn", 600, -300, nail, "OnFinishTouch", false);
        }

        /// <summary>A click tool: a click on it opens what it is for; it has no target to drag to.</summary>
        static CollisionTriggerTool ClickTool(Transform bar, string name, float y, Object view, string hover, string click)
        {
            var tool = Tool(bar, name, 0, y);
            tool.GetComponent<UIToolCompleteCheck>().clickTool = true;
            // A null hover skips the hover wiring; Level5 uses this.
            if (hover != null) Wire(tool.onHover, view, hover);
            Wire(tool.onClick, view, click);
            return tool;
        }

        #endregion

        #region Level 4

        /// <summary>The runner: ground with a gap at x 12 to 13.5, a move hint at -2.5, a jump hint at 10, the first NPC at 4.</summary>
        static void Level4()
        {
            var pm = PageManager<Level4.LevelPageManager>();
            var view = View<Level4.GameViewController>(pm);
            var ui = UI<Level4.GameUIController>(pm);
            // The Mask is 20 by 12 world units, the full screen span, and fully transparent.
            view.Mask = Image(view, "Mask", 0, 0, 20, 12, false);
            view.Mask.color = Color.clear;

            var run = Add<RunController>(view, "RunController");
            var cat = Add<CatController>(run, "cat", -4, -1.66f);
            cat.gameObject.AddComponent<CharacterController>();
            // The cat and the run controller share one SkeletonAnimation.
            cat.CatAnimation = run.CatArm = Add<SkeletonAnimation>(cat, "CatArm");
            cat.Arrow = Go(cat, "Arrow", 0, 1);
            // These tips come from the canvas that UI created, so UI must run first.
            cat.HandTip = ui.transform.Find("HandTip").gameObject;
            cat.HandClickTip = ui.transform.Find("HandClickTip").gameObject;
            // Each tuple gives a centre x and a width. ground1 spans -10 to 12, and ground2
            // (centre 81.75, half-width 68.25) spans 13.5 to 150.
            foreach (var (name, x, width) in new[] { ("ground1", 1f, 22f), ("ground2", 81.75f, 136.5f) })
            {
                // At y -2.16 with height 1, the ground's top is at -1.66, the cat's start height.
                var ground = Add<BoxCollider>(run, name, x, -2.16f);
                ground.size = new Vector3(width, 1, 1);
            }

            run.MoveTouchGroup = Go(run, "MoveTouchGroup").transform;
            var joystick = Image(run.MoveTouchGroup, "Joystick", -7, -4, 2, 2).gameObject.AddComponent<JoystickController>();
            var jump = Image(run.MoveTouchGroup, "JumpBtn", 7, -4, 1.5f, 1.5f).gameObject.AddComponent<UITouchScale>();
            run.Progress = Go(run, "Progress", 0, 5).transform;
            // Progress starts collapsed on y, and its bar starts empty.
            run.Progress.localScale = new Vector3(1, 0, 1);
            run.Bar = Image(run.Progress, "Bar", 0, 0, 4, 0.5f, false);
            run.Bar.fillAmount = 0;
            run.Word = Go(run, "Word", 0, 2, 0).transform;
            cat.GameFailPopup = Go(run, "GameFailPopup").transform;
            // The fail popup starts collapsed on y.
            cat.GameFailPopup.localScale = new Vector3(1, 0, 1);
            Image(cat.GameFailPopup, "ReplayBtn", -2, 0, 1.5f, 1.5f).gameObject.AddComponent<UITouchScale>();
            Image(cat.GameFailPopup, "OverBtn", 2, 0, 1.5f, 1.5f).gameObject.AddComponent<UITouchScale>();

            // Both hints stand at the cat's height and share its hand tip, the joystick and the
            // jump button.
            foreach (var (name, type, x) in new[] { ("MoveHint", RemindController.ActionType.Move, -2.5f), ("JumpHint", RemindController.ActionType.Jump, 10f) })
            {
                var hint = Add<RemindController>(run, name, x, -1.66f);
                hint.CurType = type;
                hint.handTip = cat.HandTip.transform;
                hint.JumpBtn = jump.transform;
                hint.Joystick = joystick.transform;
            }
            // Two backgrounds sit 36.2 units apart, at x 0 and 36.2.
            for (int i = 0; i < 2; i++) Add<RunBgMoveController>(run, "bg" + i, 36.2f * i);

            var group = Go(run, "NPCGroup", 0, -2);
            // Inside NPCGroup at y -2, each NPC sits at y -1.5. "NPC" at x 0 starts inactive.
            NPC(group, "NPC", 0).gameObject.SetActive(false);
            NPC(group, "NPC1", 4);

            // This popup has no close button.
            var popup = Popup<GameReplayPopUpController>("GameReplayPopUp", false);
            Wire(Image(popup, "ReplayBtn", -200, 0).gameObject.AddComponent<SpriteTouch>().onDown, popup, "OnReplayBtnTouch");
            Wire(Image(popup, "VideoBtn", 200, 0).gameObject.AddComponent<SpriteTouch>().onDown, popup, "OnVideoBtnTouch");
        }

        /// <summary>A trapped NPC: its armature with the freed and locked looks, its cloud, and its bobbing tween.</summary>
        static NPCController NPC(Object group, string name, float x)
        {
            var npc = Add<NPCController>(group, name, x, 0.5f);
            // The tween's end value is 0.2 up on y.
            npc.gameObject.AddComponent<DG.Tweening.DOTweenAnimation>().endValueV3 = new Vector3(0, 0.2f);
            var arm = Add<Armature>(npc, "npc");
            // npcfree has all three displays hidden, and npclock shows its first.
            Slot(arm, "npcfree", 3);
            Slot(arm, "npclock", 3, 0);
            Add<ParticleSystem>(npc, "cloud");
            return npc;
        }

        #endregion

        #region Level 5

        static void Level5()
        {
            var pm = PageManager<Level5.LevelPageManager>();
            var view = View<Level5.GameViewController>(pm);
            var ui = UI<Level5.GameUIController>(pm);

            // FoodTool sits at y 400, locked, with only a click listener.
            Lock(ClickTool(ui.transform.Find("FirstBar"), "FoodTool", 400, view, null, "OnTool1FoodClick"));

            var mask = Add<SpriteMask>(view.container, "LineMask", 0, -3);
            // The Rect starts at its minimum corner, so the mask covers x -4 to -3 and y -0.5 to
            // 0.5 in its own space.
            mask.maskSize = new Rect(-4, -0.5f, 1, 1);
            // The handle starts at x -4, and its finish point is at x 4.
            var handle = Image(mask, "handle", -4, 0, 1, 1).gameObject.AddComponent<LineDrag>();
            handle.finishTransform = Go(mask, "finish", 4, 0).transform;
            var trigger = handle.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            // PointerDown calls OnDown, Drag calls OnMove and PointerUp calls OnUp on the LineDrag
            // handle.
            foreach (var (id, method) in new[] { (UnityEngine.EventSystems.EventTriggerType.PointerDown, "OnDown"), (UnityEngine.EventSystems.EventTriggerType.Drag, "OnMove"),
                (UnityEngine.EventSystems.EventTriggerType.PointerUp, "OnUp") })
            {
                var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = id };
                Wire(entry.callback, handle, method);
                trigger.triggers.Add(entry);
            }

            var popup = Popup<FoodController>("FoodPopup");
            for (int i = 0; i < 9; i++)
            {
                // Food i sits at x -600 and plate i at x 400, both at y 400 - 100i (400 down to
                // -400). All foods share the target name plateTarget, so any plate matches any
                // food.
                Wire(Tool(popup, "food" + i, -600, 400 - 100 * i, "plateTarget").onHover, popup, "OnFoodHover");
                popup.transform.Find("food" + i).GetComponent<UIToolCompleteCheck>().touchEnable = true;
                var plate = Add<DisplaySpriteFrames>(popup, "plate" + i, 400, 400 - 100 * i);
                Go(plate, "empty");
                Go(plate, "full").SetActive(false);
                // The 80-pixel targets are smaller than the 100-pixel row step, so plates' targets
                // do not overlap.
                Target(plate, "plateTarget", 0, 0, 80);
            }
            PopupTips(popup, out popup.handClickTip, out popup.handUITip, out popup.doneParticle);
            // The drag hint starts on food0.
            popup.handUITip.localPosition = popup.transform.Find("food0").localPosition;
        }

        #endregion

        #region Shared parts

        static T PageManager<T>() where T : GamePageManager
        {
            // Every level gets a camera root and a page manager root, both activated.
            Root("MainCamera").AddComponent<Camera>();
            var pm = Root("LevelPageManager").AddComponent<T>();
            pm.quanpingsmallParticle = Add<ParticleSystem>(pm, "quanpingsmall");
            pm.quanpingBigParticle = Add<ParticleSystem>(pm, "quanpingBig");
            pm.randomSounds = new[] { "UI/good", "UI/great", "UI/perfect" };
            return pm;
        }

        /// <summary>The view's root, GameView, stays inactive until the level starts.</summary>
        static T View<T>(GamePageManager pm) where T : BaseGameViewController
        {
            // Passing false keeps GameView out of the returned roots.
            var view = Root("GameView", false).AddComponent<T>();
            view.container = Go(view, "Container").transform;
            view.bg = Add<SpriteRenderer>(view, "bg").transform;
            pm.baseGameViewController = view;
            return view;
        }

        /// <summary>The canvas: bars, book button, tips, progress indicator, then the layers that cover the rest.</summary>
        static T UI<T>(GamePageManager pm) where T : BaseGameUIController
        {
            var ui = Root("GameUI").AddComponent<T>();
            ui.gameObject.AddComponent<Canvas>();
            // At 0.01 scale, the 2000 by 1200 pixel canvas covers 20 by 12 world units.
            ui.transform.localScale = Vector3.one * 0.01f;
            // FirstBar is on the left edge. SecondBar starts at scale 0.
            Go(ui, "FirstBar", -850, 0);
            Go(ui, "SecondBar", 0, -500, 0);
            Lock(Image(ui, "BookBtn", 850, 500));
            var progress = Add<ProgressIndicator>(ui, "ProgressIndicator", 0, 500);
            progress.bar = Image(progress, "bar", 0, 0, 400, 50, false);
            Image(ui, "HandClickTip", 0, 0, 100, 100, false).gameObject.SetActive(false);
            Image(ui, "HandTip", 0, 0, 100, 100, false).gameObject.SetActive(false);
            // All the tips and covering layers start inactive.
            Image(ui, "LeftBlockLayer", -850, 0, 300, 1200).gameObject.SetActive(false);
            Image(ui, "SceneLock", 0, 0, 2000, 1200).gameObject.SetActive(false);
            Image(ui, "BlockLayer2", 0, 0, 2000, 1200).gameObject.SetActive(false);
            pm.baseGameUIController = ui;
            return ui;
        }

        /// <summary>A tool of a bar: usable by drag (or click) once its touch is enabled.</summary>
        static CollisionTriggerTool Tool(Component bar, string name, float x, float y, params string[] targets)
        {
            // Tool images use the default 150 by 150 size and take raycasts.
            var image = Image(bar, name, x, y);
            image.gameObject.AddComponent<UIToolCompleteCheck>();
            image.gameObject.AddComponent<UGUIDrag>();
            var tool = image.gameObject.AddComponent<CollisionTriggerTool>();
            // With no target names, params gives an empty array, as for click tools.
            tool.targetNames = targets;
            return tool;
        }

        /// <summary>A second-bar page: choices that call the view's change method with themselves, and a confirm button.</summary>
        static Transform Page(BaseGameUIController ui, Object view, string change, string confirm, int choices, bool swatches = false)
        {
            Transform bar = ui.transform.Find("SecondBar");
            // The name comes from the child count before adding, so pages are named page0, page1
            // and so on in call order.
            var page = Go(bar, "page" + bar.childCount);
            for (int i = 0; i < choices; i++)
            {
                // Choices sit at x -600 + 200i, so three choices are at -600, -400 and -200.
                var choice = Image(page, "choice" + i, -600 + 200 * i, 0);
                if (swatches)
                {
                    Image(choice, "bg", 0, 0, 150, 150, false);
                    Image(choice, "swatch", 0, 0, 100, 100, false).sprite = Resources.Load<Sprite>("swatch/" + change + i);
                }
                Wire(choice.gameObject.AddComponent<SpriteTouch>().onDown, view, change, choice.gameObject);
                // Only the last choice is locked.
                if (i == choices - 1) Lock(choice);
            }
            var done = Image(page, "confirm", 600, 0).gameObject.AddComponent<SpriteTouch>();
            // Both listeners go on the same event in this order: HideSecondBar first, then the
            // view's confirm method.
            Wire(done.onDown, ui, "HideSecondBar");
            Wire(done.onDown, view, confirm);
            return page.transform;
        }

        /// <summary>A popup prefab, registered as PopUps/NAME; its full-screen image takes the touches meant for what lies below.</summary>
        static T Popup<T>(string name, bool closeButton = true) where T : BasePopUp
        {
            var root = new GameObject(name);
            // The popup is built without Root, so it is neither created inactive here nor returned
            // by Build.
            Resources.Register("PopUps/" + name, root);
            ((RectTransform)root.transform).sizeDelta = new Vector2(2000, 1200);
            root.AddComponent<Image>();
            var popup = root.AddComponent<T>();
            // The close button sits in the top-right corner and calls Close on the popup.
            if (closeButton) Wire(Image(popup, "CloseBtn", 850, 500, 100, 100).gameObject.AddComponent<SpriteTouch>().onDown, popup, "Close");
            return popup;
        }

        static void PopupTips(Component popup, out RectTransform handClickTip, out RectTransform handUITip, out ParticleSystem doneParticle)
        {
            // The casts rely on each Image's transform being a RectTransform, which Image also
            // assumes.
            handClickTip = (RectTransform)Image(popup, "handClickTip", 0, 0, 100, 100, false).transform;
            handUITip = (RectTransform)Image(popup, "handUITip", 0, 0, 100, 100, false).transform;
            handClickTip.gameObject.SetActive(false);
            handUITip.gameObject.SetActive(false);
            doneParticle = Add<ParticleSystem>(popup, "doneParticle");
        }

        /// <summary>A touchable world sprite: a collider whose touch calls the method, when one is given.</summary>
        static SpriteTouch Tap(Object parent, string name, float x, float y, bool enabled, Object target = null, string method = null)
        {
            var touch = Add<SpriteTouch>(parent, name, x, y);
            touch.gameObject.AddComponent<BoxCollider2D>();
            touch.touchEnable = enabled;
            // A listener is wired only when a method name is given.
            if (method != null) Wire(touch.onDown, target, method);
            return touch;
        }

        /// <summary>A touch that is enabled later, with its hand hint as child 0; withSelf passes the touch to the method.</summary>
        static SpriteTouch TapTouch(Object parent, string name, float x, float y, Object target, string method, bool withSelf)
        {
            var touch = Image(parent, name, x, y).gameObject.AddComponent<SpriteTouch>();
            touch.touchEnable = false;
            Image(touch, "hand", 0, 0, 100, 100, false).gameObject.SetActive(false);
            // When withSelf is false, null is passed, so the method gets no argument.
            Wire(touch.onDown, target, method, withSelf ? touch : null);
            return touch;
        }

        static void Lock(Component item) => Image(item, "Lock", 50, -50, 50, 50, false);

        static T Story<T>(Component parent, string name, string role, params (string animation, string sound, float seconds)[] lines) where T : LevelStoryBase
        {
            var story = Add<T>(parent, name);
            story.mainSkAnimation = Add<SkeletonAnimation>(story, role);
            // One TimeLineData is added per tuple, keeping the order the caller gave.
            foreach (var line in lines) story.timeLine.Add(new TimeLineData { animation = line.animation, sound = line.sound, seconds = line.seconds });
            return story;
        }

        /// <summary>A slot of the armature with its display children; shown is the display shown at first.</summary>
        static Slot Slot(Component armature, string name, int displays, int shown = -1)
        {
            // The first slot creates the armature's "slots" child, and later slots reuse it.
            var slots = armature.transform.Find("slots") ?? Go(armature, "slots").transform;
            var slot = Add<Slot>(slots, name);
            // Only the display at index shown is active. For example, 4 displays with shown 0
            // activate name_0 only, and -1 leaves all inactive.
            for (int i = 0; i < displays; i++) Go(slot, name + "_" + i).SetActive(i == shown);
            return slot;
        }

        /// <summary>A tool target: a collider with an Arrow child pointing at it.</summary>
        static BoxCollider2D Target(Component parent, string name, float x, float y, float size = 2)
        {
            var target = Add<BoxCollider2D>(parent, name, x, y);
            target.size = new Vector2(size, size);
            // The arrow sits at the top edge, size / 2 up, so the default size 2 puts it at y 1.
            Go(target, "Arrow", 0, size / 2);
            return target;
        }

        static Image Image(Object parent, string name, float x, float y, float width = 150, float height = 150, bool raycastTarget = true)
        {
            var image = Add<Image>(parent, name, x, y);
            // Pass false for decoration that must not catch pointer events.
            image.raycastTarget = raycastTarget;
            ((RectTransform)image.transform).sizeDelta = new Vector2(width, height);
            return image;
        }

        /// <summary>
        /// Adds a persistent listener that calls the method by name on the target, with an optional
        /// single object argument.
        /// </summary>
        static void Wire(UnityEventBase e, Object target, string method, Object argument = null) => e.AddPersistentListener(target, method, argument);

        static GameObject Root(string name, bool activate = true)
        {
            var root = new GameObject(name);
            // Every root starts inactive; activate only decides whether Build returns it.
            root.SetActive(false);
            if (activate) toActivate.Add(root);
            return root;
        }

        static GameObject Go(Object parent, string name, float x = 0, float y = 0, float scale = 1)
        {
            var go = new GameObject(name);
            // The parent must be a GameObject or a Component; anything else fails the cast.
            go.transform.SetParent(parent is GameObject g ? g.transform : ((Component)parent).transform);
            go.transform.localPosition = new Vector3(x, y);
            // Scale is uniform, and 0 collapses the object entirely.
            go.transform.localScale = Vector3.one * scale;
            return go;
        }

        static T Add<T>(Object parent, string name, float x = 0, float y = 0) where T : Component => Go(parent, name, x, y).AddComponent<T>();

        #endregion
    }
}
