/*
 * Build runs in a fixed order: prefabs are made and registered as assets first, then the
 * characters and singletons, then GameManager, whose canvas BuildUI fills. Most objects come from
 * Fill, which walks a component's serialized reference fields by reflection and hands each empty
 * one to Make. Make builds a child object and calls Add<T>, which fills that new component in
 * turn, so one call builds a whole subtree. Array lengths come from ArraySizes by field name, and
 * a few fields are set by hand before Fill so that it leaves them alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AFramework;
using DunkMaster;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>Builds what a Unity scene and its prefabs would hold: the objects, their components and
    /// inspector values. Serialized fields are filled generically (a child object per field, arrays by
    /// size), with the few values the code needs set by hand. Art is blank placeholders.</summary>
    public static class Scene
    {
        /// <summary>
        /// The game's assembly: Fill stops climbing base classes once it leaves it, so engine and
        /// framework fields stay untouched, and BuildPopup resolves popup classes from it by name.
        /// </summary>
        static readonly Assembly Game = typeof(GameManager).Assembly;

        /// <summary>
        /// Lengths for Unity-object array fields, keyed by field name alone, so every field of that
        /// name shares the size. Fill throws KeyNotFoundException for an array field missing here.
        /// MainBallSprites is added later, in BuildCharacters.
        /// </summary>
        static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>
        {
            { "BoostButton", 4 }, { "EncourageTextSprites", 3 }, { "HandEffects", 2 }, { "CountdownImage", 2 },
            { "BuyButton", 2 }, { "MoneyBuyText", 2 }, { "ItemAnimator", 3 }, { "ItemImage", 3 }, { "ItemText", 3 },
            { "RewardContent", 7 }, { "StarImage", 3 }, { "BallSprites", 3 }, { "PetBallSprites", 1 },
            { "ForeverBoosterRewardSprites", 3 }, { "NormalBoosterRewardSprites", 4 },
        };

        /// <summary>Texts whose parent the code hides on its own: they get a panel of their own.</summary>
        static readonly HashSet<string> TextsInPanel = new HashSet<string>
        {
            "GoldAmount", "DiamondAmount", "PrestigeAmount", "CurrentAmountText", "RewardAmount", "CurrentText",
        };

        /// <summary>
        /// Each name is both the asset path suffix and the full type name that BuildPopup looks up
        /// in the game assembly.
        /// </summary>
        public static readonly string[] Popups =
        {
            "PopupOk", "PopupSetting", "PopupAchievement", "PopupDailyReward", "PopupFreeBooster", "PopupOfflineGold",
            "PopupOpenSmallChest", "PopupOpenBigChest", "PopupPrestige", "PopupReachLevel", "PopupBossFail",
            "PopupBuyDiamond", "PopupUnlockBall",
        };

        /// <summary>Registers the prefabs, then builds the scene: characters, then GameManager, then the UI.</summary>
        public static void Build()
        {
            // Host.MakingAssets is set only around prefab building and is cleared before the first
            // scene object is made.
            Host.MakingAssets = true;
            var flyingCurrency = BuildPrefabs();
            Host.MakingAssets = false;

            // Host.Loading is still set when Build returns.
            Host.Loading = true;
            BuildCharacters();
            // BuildGameManager must run first, because BuildUI puts the menu under the UICanvas it
            // sets.
            BuildUI(BuildGameManager(), flyingCurrency);
        }

        // ---- helpers ----
        static GameObject Child(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            // With worldPositionStays false, the new object's local position, rotation and scale
            // are kept relative to the new parent.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = Child(name, parent, typeof(RectTransform));
            // Buttons and the two game button types get an Image and a Button first. For Button
            // itself, the GetComponent below then returns that one instead of adding a second.
            if (typeof(T) == typeof(Button) || typeof(T) == typeof(TabButton) || typeof(T) == typeof(BoostButton))
            {
                go.AddComponent<Image>();
                go.AddComponent<Button>();
            }
            var c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>Gives the component's empty inspector fields a child object, component or placeholder each.</summary>
        static void Fill(Component c)
        {
            // Walks from the concrete type up its base classes while they stay in the game
            // assembly; DeclaredOnly makes each level list only its own fields, so no field is
            // seen twice.
            for (var type = c.GetType(); type != null && type.Assembly == Game; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skips what Unity would not serialize or show: NonSerialized fields,
                    // non-public fields without SerializeField, and HideInInspector fields.
                    if (f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetCustomAttribute<HideInInspector>() != null)
                        continue;
                    // A field already set, by hand or by its initializer, is kept; this is how the
                    // callers pin PopupAnimator, UICanvas and AdsCanvas.
                    if (f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    // Only Unity-object arrays and single Unity-object fields are filled; lists,
                    // strings and numbers keep their defaults.
                    if (ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        var array = Array.CreateInstance(ft.GetElementType(), ArraySizes[f.Name]);
                        // Elements are named after the field plus the index, e.g. BoostButton0 to
                        // BoostButton3 for its size of 4. Such names never match TextsInPanel.
                        for (int i = 0; i < array.Length; i++) array.SetValue(Make(ft.GetElementType(), f.Name + i, c.transform), i);
                        f.SetValue(c, array);
                    }
                    else if (typeof(UnityEngine.Object).IsAssignableFrom(ft)) f.SetValue(c, Make(ft, f.Name, c.transform));
                }
        }

        static object Make(Type type, string name, Transform parent)
        {
            // Sprites and materials are assets, not components, so they get a named blank instance
            // and no object.
            if (type == typeof(Sprite) || type == typeof(Material)) return Blank(type, name);
            if (type == typeof(GameObject)) return Child(name, parent, typeof(RectTransform));
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(name, parent, typeof(RectTransform)).transform;
            // For a listed text such as GoldAmount, the chain becomes
            // owner/GoldAmountPanel/GoldAmount, so hiding the text's parent hides only that panel.
            if (TextsInPanel.Contains(name)) parent = Child(name + "Panel", parent, typeof(RectTransform)).transform;
            // Add<T> is called through reflection because the type is known only at run time.
            // GetMethod needs Add to remain the only non-public static method of that name.
            var add = typeof(Scene).GetMethod(nameof(Add), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type);
            var made = add.Invoke(null, new object[] { name, parent });
            // Images whose names contain Progress or Fill, or start with Countdown
            // (CountdownImage0, CountdownImage1), are made Filled, the image type that draws only
            // a part according to fillAmount.
            if (made is Image image && (name.Contains("Progress") || name.Contains("Fill") || name.StartsWith("Countdown")))
                image.type = Image.Type.Filled;
            return made;
        }

        static UnityEngine.Object Blank(Type type, string name)
        {
            // Activator needs a public parameterless constructor on the art type.
            var art = (UnityEngine.Object)Activator.CreateInstance(type);
            art.name = name;
            return art;
        }

        static RuntimeAnimatorController Controller(params (string name, float length)[] clips)
        {
            // Only names and lengths are given, e.g. BasketDie lasting 0.5 s; the clips carry no
            // curves.
            return new RuntimeAnimatorController { animationClips = clips.Select(c => new AnimationClip { name = c.name, length = c.length }).ToArray() };
        }

        static SkeletonDataAsset Skeleton(SkeletonData data) { return new SkeletonDataAsset { skeletonData = data }; }

        static void Slot(SkeletonData data, string slot, string setup, params string[] attachments)
        {
            // The default skin is made on the first call and reused. Attachments are keyed to the
            // slot just added, at index Count - 1, so slots get their attachments only through
            // this call.
            data.Slots.Add(new SlotData(slot, setup));
            var skin = data.FindSkin("default");
            if (skin == null) data.Skins.Add(skin = new Skin("default"));
            foreach (var a in attachments) skin.SetAttachment(data.Slots.Count - 1, a, new Attachment(a));
        }

        static Spine.Animation Anim(string name, float duration, string evt = null, float at = 0)
        {
            // At most one event, fired at time at, e.g. Shoot at 0.15 s into the 0.4 s Shoot
            // animation.
            return evt == null ? new Spine.Animation(name, duration) : new Spine.Animation(name, duration, new Spine.Event(at, new EventData(evt)));
        }

        // ---- prefabs ----
        static PooledObject BuildPrefabs()
        {
            foreach (var name in Popups) Host.RegisterAsset("Prefabs/UI/Popup/" + name, BuildPopup(name));

            // All eleven enemy prefabs (three named ones plus eight bosses) share this one
            // controller instance.
            var basket = Controller(("BasketMove", 1f), ("BasketDie", 0.5f));
            var enemies = new List<string> { "EnemyCharacter", "MiniBossCharacter0", "MiniBossCharacter1" };
            for (int i = 0; i < 8; i++) enemies.Add("BossCharacter" + i);
            foreach (var name in enemies) Host.RegisterAsset("Prefabs/Basket/" + name, BuildEnemy(name, basket));

            for (int i = 1; i <= 4; i++)
            {
                var map = new GameObject("Map" + i);
                // Each of Map1 to Map4 has only a ground collider, placed 1.5 below its origin.
                Child("Ground", map.transform, typeof(BoxCollider2D)).transform.localPosition = new Vector3(0, -1.5f);
                Host.RegisterAsset("Prefabs/Map/Map" + i, map);
            }

            Host.RegisterAsset("Prefabs/Ball", BuildBall<Ball>("Ball"));
            // Prefabs/PetBall is the path that PetBall.InitCache loads.
            Host.RegisterAsset("Prefabs/PetBall", BuildBall<PetBall>("PetBall"));
            Host.RegisterAsset("Prefabs/FlyingDamage", Add<FlyingDamage>("FlyingDamage"));
            Host.RegisterAsset("Prefabs/TapEffect", new GameObject("TapEffect", typeof(TapEffect)));
            Host.RegisterAsset("Prefabs/Effect/SkinChangeEffect", new GameObject("SkinChangeEffect", typeof(PooledParticleObject)));
            Host.RegisterAsset("Prefabs/Effect/UpgradeEffectUI", new GameObject("UpgradeEffectUI", typeof(RectTransform), typeof(ParticleSystem)));
            Host.RegisterAsset("Prefabs/Dollar_Particle", new GameObject("Dollar_Particle", typeof(ParticleSystem)));
            // This prefab is not registered: it goes back to Build, which hands it to MainMenu in
            // BuildUI.
            return new GameObject("FlyingCurrency", typeof(PooledObject), typeof(SpriteRenderer)).GetComponent<PooledObject>();
        }

        static GameObject BuildPopup(string name)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Animator));
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero; // a full-screen backdrop: what is behind takes no clicks
            rect.anchorMax = Vector2.one;
            // The popup class is found by the popup's name, and the cast needs that class to
            // derive from PopupBase.
            var popup = (PopupBase)go.AddComponent(Game.GetType(name));
            if (popup is PopupOpenSmallChest small)
            {
                // Set before Fill, so Fill treats it as taken and the root's own Animator, with
                // its OpenSmallChest clip, is kept.
                small.PopupAnimator = go.GetComponent<Animator>();
                small.PopupAnimator.runtimeAnimatorController = Controller(("OpenSmallChest", 1f));
            }
            Fill(popup);
            // These steps run after Fill because they touch buttons and animators that Fill has
            // just created.
            switch (popup)
            {
                case PopupOpenBigChest big:
                    // ItemAnimator holds three animators, per ArraySizes, each given its own
                    // BigChestItemAppear controller.
                    foreach (var a in big.ItemAnimator) a.runtimeAnimatorController = Controller(("BigChestItemAppear", 0.5f));
                    break;
                case PopupReachLevel reach:
                    reach.SkipButton.gameObject.AddComponent<Animator>();
                    AddButtonFX(reach.FreeButton, reach.AdsButton);
                    break;
                case PopupFreeBooster free:
                    AddButtonFX(free.FreeButton, free.AdsButton);
                    break;
                case PopupOfflineGold offline:
                    AddButtonFX(offline.AdsButton);
                    break;
            }
            return go;
        }

        static void AddButtonFX(params Button[] buttons)
        {
            foreach (var b in buttons)
            {
                // Each button gets a ButtonFX timed at 2 and 0.5, plus a FadeImage child with an
                // Image.
                var fx = b.gameObject.AddComponent<ButtonFX>();
                fx.RateTime = 2f;
                fx.Duration = 0.5f;
                Child("FadeImage", b.transform, typeof(RectTransform), typeof(Image));
            }
        }

        /// <summary>The basket: its scoring trigger and net where every accurate throw comes down
        /// (y = 1, x from 0.25 to 0.65 in front of it), mirrored with it.</summary>
        static GameObject BuildEnemy(string name, RuntimeAnimatorController controller)
        {
            var go = new GameObject(name, typeof(SpriteRenderer), typeof(Animator), typeof(EnemyLogic));
            go.GetComponent<Animator>().runtimeAnimatorController = controller;
            Child("CampFire", go.transform, typeof(ParticleSystem));
            // The net and the trigger share local position (0.45, 1). The trigger is 0.39 wide, so
            // it spans x from 0.255 to 0.645, and it is 0.002 tall.
            Child("Net", go.transform, typeof(Cloth)).transform.localPosition = new Vector3(0.45f, 1f);
            var trigger = Child("Basket", go.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            trigger.transform.localPosition = new Vector3(0.45f, 1f);
            trigger.isTrigger = true;
            trigger.size = new Vector2(0.39f, 0.002f);
            return go;
        }

        static GameObject BuildBall<T>(string name) where T : Ball
        {
            var go = new GameObject(name, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(SphereCollider), typeof(T));
            go.GetComponent<CircleCollider2D>().radius = 0.005f;
            return go;
        }

        // ---- scene ----
        static void BuildCharacters()
        {
            var mcData = new SkeletonData();
            mcData.Animations.AddRange(new[]
            {
                Anim("Idle", 1f), Anim("Shoot", 0.4f, "Shoot", 0.15f), Anim("Auto", 0.3f),
                Anim("Dunk1", 1f, "Dunk", 0.6f), Anim("Dunk2", 1f, "Dunk", 0.5f), Anim("Win1", 1f), Anim("Win2", 1f),
            });
            // Three slots whose setup attachment is Dunk_item_Bong, each holding only that one
            // attachment.
            foreach (var slot in new[] { "Dunk_item_Bong", "Dunk_item_Bong2", "Dunk_item_Bong3" }) Slot(mcData, slot, "Dunk_item_Bong", "Dunk_item_Bong");
            foreach (var part in new[] { "0007_Than", "0009_cp1", "0010_cp2", "0012_ctr1", "0013_ctr2", "0003_tp1", "0005_tr1",
                "0004_tp2", "0006_tr2", "0008_bcp", "0011_bctr", "0000_Non", "0001_Kinh" })
            {
                // Parts ending in Non or Kinh go in a Jordan_0001s_ slot, the rest in a
                // Jordan_0000s_ slot, and each slot holds six attachments. For example, 0007_Than
                // gives slot Jordan_0000s_0007_Than with attachments Jordan_0000s_0007_Than
                // through Jordan_0005s_0007_Than.
                var level0 = part.EndsWith("Non") || part.EndsWith("Kinh") ? "Jordan_0001s_" : "Jordan_0000s_";
                Slot(mcData, level0 + part, null, Enumerable.Range(0, 6).Select(k => "Jordan_000" + k + "s_" + part).ToArray());
            }
            // Two more slots, both holding Jordan_0000s_0016_23.
            Slot(mcData, "Jordan_0000s_0016_24", null, "Jordan_0000s_0016_23");
            Slot(mcData, "Jordan_0000s_0016_23", null, "Jordan_0000s_0016_23");

            var mc = new GameObject("MainCharacter", typeof(SkeletonAnimation), typeof(MeshRenderer));
            mc.transform.localPosition = new Vector3(1.6f, -0.9f);
            Animate(mc, mcData, "Idle");
            mc.GetComponent<MeshRenderer>().material = new Material { name = "MainCharacter" };
            Child("Aura", mc.transform, typeof(SpriteRenderer));
            var main = mc.AddComponent<MainCharacter>();
            main.IdleAni = "Idle";
            main.ShootAni = "Shoot";
            main.AutoAni = "Auto";
            main.DunkAni = new[] { "Dunk1", "Dunk2" };
            main.WinAni = new[] { "Win1", "Win2" };

            var catData = new SkeletonData();
            catData.Animations.AddRange(new[] { Anim("Idle", 1f), Anim("ShowGlass", 1.5f), Anim("Dance", 1f), Anim("Shoot", 0.5f, "Shoot", 0.25f) });
            var cat = new GameObject("Cat", typeof(SkeletonAnimation));
            cat.transform.localPosition = new Vector3(0.9f, -0.3f); // its ball leaves from x = -0.7 * direction
            Animate(cat, catData, "Idle");
            var dog = cat.AddComponent<Cat>();
            dog.IdleAni = "Idle";
            dog.ShowGlassAnim = "ShowGlass";
            dog.DanceAnim = "Dance";
            dog.ShootAni = "Shoot";
            // Adds a slot with three attachments and returns their names, e.g. Hat gives Hat0,
            // Hat1 and Hat2, which become the dog's attachment lists.
            string[] Part(string slot)
            {
                var names = Enumerable.Range(0, 3).Select(i => slot + i).ToArray();
                Slot(catData, slot, null, names);
                return names;
            }
            dog.HatSlot = "Hat";
            dog.HatAttachments = Part("Hat");
            dog.WeaponSlot = "Weapon";
            dog.WeaponAttachments = Part("Weapon");
            dog.CigarSlot = "Cigar";
            dog.CigarAttachments = Part("Cigar");
            dog.SunglassesSlot = "Sunglasses";
            dog.SunglassesAttachments = Part("Sunglasses");
            dog.NecklaceSlot = "Necklace";
            dog.NecklaceAttachments = Part("Necklace");
            // Fill then adds objects for the dog's reference fields that are still empty.
            Fill(dog);

            var birdData = new SkeletonData();
            birdData.Animations.AddRange(new[] { Anim("Idle", 1f), Anim("Fly", 1.5f), Anim("Hop", 0.8f) });
            var bird = new GameObject("Chim", typeof(SkeletonAnimation));
            Animate(bird, birdData, null);
            var chim = bird.AddComponent<Chim>();
            chim.IdleAnim = "Idle";
            chim.MoveAnims = new[] { "Fly", "Hop" };

            var fairy = new GameObject("FairyChest", typeof(Animator), typeof(BoxCollider2D));
            fairy.transform.localPosition = new Vector3(1.5f, 2.5f);
            fairy.GetComponent<Animator>().runtimeAnimatorController = Controller(("FairyChestAppear", 0.5f), ("FairyChestDisappear", 0.5f));
            Child("Chest", fairy.transform, typeof(SpriteRenderer));
            fairy.AddComponent<FairyChest>();

            // Sized from the BallSkinConfig record count, and set before BallSkinManager is
            // filled, since Fill looks the length up by field name.
            ArraySizes["MainBallSprites"] = Resources.Load<BallSkinConfig>("Config/BallSkinConfig").Record.Count;
            Fill(new GameObject("BallSkinManager", typeof(BallSkinManager)).GetComponent<BallSkinManager>());
            Fill(new GameObject("UIGlobalInfo", typeof(UIGlobalInfo)).GetComponent<UIGlobalInfo>());

            var iap = new GameObject("IAPManager").AddComponent<IAPManager>();
            // Creates one package per shop entry bought with real money. Every reward in it
            // becomes a diamond reward with Quality set to RewardAmount, whatever its
            // ShopItemRewardType.
            iap.Packages = Resources.Load<ShopConfig>("Config/ShopConfig").Data
                .Where(d => d.RequirementType == ItemUnlockRequirement.RealMoney)
                .Select(d => new IAPManager.IAPPackageInfo
                {
                    PackageID = d.Id,
                    Rewards = d.ShopItemRewards.Select(r => new IAPManager.IAPReward { Type = IAPManager.IAPRewardType.IAPRewardType_Diamond, Quality = r.RewardAmount }).ToArray(),
                }).ToArray();

            // Made with no parent, and no reference to it is kept here.
            new GameObject("MapFadeColorObj", typeof(SpriteRenderer));
        }

        static void Animate(GameObject go, SkeletonData data, string startingAnimation)
        {
            var skeleton = go.GetComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = Skeleton(data);
            skeleton.AnimationName = startingAnimation;
        }

        static GameManager BuildGameManager()
        {
            var manager = new GameObject("GameManager").AddComponent<GameManager>();
            // Both canvases are set before Fill, so Fill leaves them as root objects instead of
            // making new children of GameManager.
            manager.UICanvas = (RectTransform)Child("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)).transform;
            manager.AdsCanvas = (RectTransform)Child("AdsCanvas", null, typeof(RectTransform)).transform;
            Fill(manager);
            // The camera hangs under CameraHolder, an object Fill has just made, at z = -10.
            var camera = Child("Main Camera", manager.CameraHolder.transform, typeof(Camera), typeof(BloomEffect), typeof(CameraShake), typeof(FPSDisplay));
            camera.transform.localPosition = new Vector3(0, 0, -10);
            Fill(camera.AddComponent<EffectManager>());
            return manager;
        }

        static void BuildUI(GameManager manager, PooledObject flyingCurrency)
        {
            var canvas = manager.UICanvas;
            var menuObject = Child("MainMenu", canvas, typeof(RectTransform));
            var menu = menuObject.AddComponent<MainMenu>();
            menu.FlyingCurrenyPrefab = flyingCurrency;
            Fill(menu);
            // Fill has made these tabs and the notice; all of them start hidden.
            foreach (var tab in new Component[] { menu.MainCharacterTab, menu.BallTab, menu.ShopTab, menu.ArtifactTab })
                tab.gameObject.SetActive(false);
            menu.AchievementNotice.SetActive(false);
            menu.MainCharacterTab.MCDamage.UpgradeButton.gameObject.AddComponent<TutorialButton>(); // ends UpgradeDamage, as in the prefab

            Add<ActionMenu>("ActionMenu", canvas);
            // PopupManager is added by Child, not Add, so its fields are not filled here.
            Child("PopupManager", canvas, typeof(RectTransform), typeof(PopupManager));
        }
    }
}
