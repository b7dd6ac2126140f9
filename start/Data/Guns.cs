// The game's guns in their plainest working form: a pistol and a pump shotgun, each a TemplGun whose prefab is the
// gun case holding the Gun, its Parts (a hierarchy that gives the order of stripping: a part comes off after its
// children and after the parts in its RemoveFirst) and their meshes (a placeholder box with vertices and vertex
// colours; a part's mesh sits under its parent part's mesh while assembled), the GunAnimator on the root part's mesh,
// minor elements (the grips' screw and pin held while they come off, a bushing and a spring that fall out with their
// part), a
// second configuration of the pistol without grips, and an attachment port; the part templates with prices, and two
// attachments.
using System.Collections.Generic;
using Controllers;
using EPOOutline;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static TemplGun Pistol, Shotgun;
        public static readonly List<TemplGun> Guns = new List<TemplGun>();
        /// <summary>Part templates that no gun prefab holds (DeliveryService.TemplatesNotInGunPrefabs).</summary>
        public static readonly List<Template> ExtraTemplates = new List<Template>();
        public static readonly List<GameObject> AttachmentPrefabs = new List<GameObject>();
        public static Sprite BlankSprite;
        public static Shader StandardShader, PaintedShader;

        /// <summary>A part of a gun: its parent (null for the root), what it is made of, its price, where it sits
        /// on its parent, the parts to take off before it, and its minor elements: screws or pins (MinorScrew,
        /// MinorPunch) to work out before it comes off, or pieces that fall out with it (MinorRemove, MinorSpring).</summary>
        private sealed class PartSpec
        {
            public string ID, Parent;
            public Substance Substance;
            public PtGroup Group;
            public int Price;
            public Vector3 Offset;
            public string[] RemoveFirst;
            public System.Type[] Minors;
        }

        private static PartSpec P(string id, string parent, Substance substance, PtGroup group, int price, float x, float y, System.Type[] minors = null, params string[] removeFirst)
            => new PartSpec { ID = id, Parent = parent, Substance = substance, Group = group, Price = price, Offset = new Vector3(x, y, 0f), Minors = minors ?? new System.Type[0], RemoveFirst = removeFirst };

        private static void BuildGuns()
        {
            Texture2D blank = new Texture2D(4, 4);
            BlankSprite = Sprite.Create(blank, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            StandardShader = Shader.Find("Standard");
            PaintedShader = Shader.Find("Gunsmith/PaintedGun");

            Pistol = Gun("pistol", "PISTOL", new[] { TagOfGun.Pistol, TagOfGun.Short }, new List<FireMode> { FireMode.Safe, FireMode.SemiAuto }, 7,
                P("frame", null, Substance.steel, PtGroup.Receiver, 180, 0f, 0f),
                P("slide", "frame", Substance.steel, PtGroup.Slide, 120, 0f, 0.03f, null, "magazine"),
                P("barrel", "slide", Substance.steel, PtGroup.Barrel, 90, 0.03f, 0f, new[] { typeof(MinorRemove) }, "recoil_spring"),
                P("recoil_spring", "slide", Substance.steel, PtGroup.Other, 15, 0.06f, -0.02f),
                P("magazine", "frame", Substance.steel, PtGroup.Magazine, 35, -0.05f, -0.06f, new[] { typeof(MinorSpring) }),
                P("grips", "frame", Substance.wood, PtGroup.Grip, 40, -0.06f, -0.04f, new[] { typeof(MinorScrew), typeof(MinorPunch) }));
            // The pistol's slim configuration: without grips.
            Pistol.Configurations.Add(new TemplGun.ConfigForGun { ID = 1, configNameLocKey = "Guns/CONFIG_SLIM", configDescriptionLocKey = "Guns/CONFIG_SLIM_DESC", gunConfigBaseValue = 280,
                UISprite = BlankSprite, statisticsModificators = new GunStatistics[0], RemoveParts = { PartTemplate(Pistol, "grips") } });
            Shotgun = Gun("shotgun", "SHOTGUN", new[] { TagOfGun.Shotgun, TagOfGun.Long }, new List<FireMode> { FireMode.Safe, FireMode.SemiAuto }, 5,
                P("receiver", null, Substance.steel, PtGroup.Receiver, 250, 0f, 0f),
                P("magazine_cap", "receiver", Substance.steel, PtGroup.Magazine, 20, 0.6f, -0.03f),
                P("barrel", "receiver", Substance.steel, PtGroup.Barrel, 160, 0.4f, 0.02f, null, "magazine_cap"),
                P("forend", "receiver", Substance.wood, PtGroup.Other, 60, 0.3f, -0.03f, null, "barrel"),
                P("trigger_group", "receiver", Substance.steel, PtGroup.Trigger, 110, 0f, -0.04f),
                P("stock", "receiver", Substance.wood, PtGroup.Stock, 90, -0.35f, -0.02f, new[] { typeof(MinorScrew) }));

            // Two lasers for the pistol's rail (the rail is the port on its frame).
            Attachment(AtTemplate.LaserSight1, "Laser Sight", "LASER_SIGHT", 45, new Color32(250, 240, 25, 255));
            Attachment(AtTemplate.PintyGreenLaser, "Green Laser", "GREEN_LASER", 60, new Color32(40, 220, 60, 255));
        }

        private static void Attachment(AtTemplate template, string name, string key, int price, Color32 colour)
        {
            GameObject laser = Make.Prefab(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Outlinable), typeof(Attachment));
            Attachment att = laser.GetComponent<Attachment>();
            att.PortTemplate = template;
            att.mGroup = AttGroup.Laser;
            att.mPrefabReference = att;
            att.attachmentNameLocKey = "Attachments/" + key;
            att.attachmentDescriptionLocKey = "Attachments/" + key + "_DESC";
            att.statisticsModificators = new[] { new GunStatistics { statisticType = GunStatisticsType.Accuracy, value = 0.1f } };
            att.parameters = new AttachmentParameter[0];
            att.mUISprite = BlankSprite;
            att.IsAvailableInShop = true;
            att.Price = price;
            laser.GetComponent<MeshFilter>().sharedMesh = Box(0.03f, colour);
            laser.GetComponent<MeshRenderer>().sharedMaterial = new Material(StandardShader);
            AttachmentPrefabs.Add(laser);
            Pistol.CompatibleAttachments.Add(att);
        }

        /// <summary>A gun template with its case prefab; the parts come root first, each after its parent.</summary>
        private static TemplGun Gun(string id, string key, TagOfGun[] tags, List<FireMode> fireModes, int clipSize, params PartSpec[] specs)
        {
            TemplGun t = ScriptableObject.CreateInstance<TemplGun>();
            t.name = t.GunID = id;
            t.LocKeyGunName = "Guns/" + key;
            t.LocKeyGunDesc = "Guns/" + key + "_DESC";
            t.LocKeyDetailInfo = "Guns/" + key + "_INFO";
            t.Tags.AddRange(tags);
            t.UISprite = t.gunIcon = t.gunRender = BlankSprite;
            t.GunAnimationData = new AnimGunData
            {
                FireModes = fireModes, testReload = new TestingData(), testFire = new TestingData(), testSelector = new TestingData(),
                testCock = new TestingData(), testSafety = new TestingData(),
            };
            t.GunStats = new Stats
            {
                visibleStats = new[]
                {
                    new GunStatistics { statisticType = GunStatisticsType.ClipSize, value = clipSize },
                    new GunStatistics { statisticType = GunStatisticsType.Accuracy, value = 0.6f },
                    new GunStatistics { statisticType = GunStatisticsType.Handling, value = 0.5f },
                    new GunStatistics { statisticType = GunStatisticsType.RateOfFire, value = 400f },
                },
            };
            t.GunStats.IronSightsProperties.Add(new Stats.IronSights());
            t.Configurations.Add(new TemplGun.ConfigForGun { ID = 0, configNameLocKey = "Guns/CONFIG_STANDARD", configDescriptionLocKey = "Guns/CONFIG_STANDARD_DESC", gunConfigBaseValue = 300, UISprite = BlankSprite, statisticsModificators = new GunStatistics[0] });
            t.Testing = new List<OperationsForTests> { OperationsForTests.Reload, OperationsForTests.Cock, OperationsForTests.FireSemi };

            MaterialSet mats = ScriptableObject.CreateInstance<MaterialSet>();
            mats.name = id + " materials";
            mats.GunTemplate = t;
            mats.MatBase = Mat(id + " base");
            mats.MatDirty = Mat(id + " dirty");
            mats.MatRusted = Mat(id + " rusted");
            mats.MatDamaged = Mat(id + " damaged");

            GameObject prefab = Make.Prefab("Case " + id, typeof(BoxCollider), typeof(Animator), typeof(Outlinable), typeof(ItemGunCase));
            prefab.layer = 9;
            // A case's box, smaller than the 0.6 m between the places for cases, so a click reaches the case pointed at.
            prefab.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.15f, 0.3f);
            ItemGunCase gunCase = prefab.GetComponent<ItemGunCase>();
            gunCase.CaseAnimator = prefab.GetComponent<Animator>();
            gunCase.mOutline = prefab.GetComponent<Outlinable>();
            gunCase.caseIcon = BlankSprite;
            Gun gun = Make.Go<Gun>("Gun " + id, prefab.transform);
            gun.mTemplate = t;
            gunCase.mGun = gun;
            Transform locators = Make.Go("Locators", gun.transform).transform;

            Dictionary<string, Part> parts = new Dictionary<string, Part>();
            foreach (PartSpec s in specs)
            {
                Part parent = s.Parent == null ? null : parts[s.Parent];
                Part part = Make.Go<Part>(s.ID, parent ? parent.transform : gun.transform);
                part.transform.localPosition = s.Offset;
                part.mGun = gun;
                part.IsRootPart = parent == null;
                part.mInfo = new InfoOnPart(PartTemplate(t, key, s, mats, prefab));

                Color32 state = new Color32((byte)Coating.CleanStock, (byte)Surface.PolishedPainted, (byte)MainPaint.Treated, 255);
                GameObject meshGo = Make.Go(s.ID + " mesh", parent ? parent.mMesh.transform : gun.transform,
                    typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(Outlinable), typeof(MeshOfPart));
                meshGo.layer = 8;
                meshGo.transform.localPosition = s.Offset;
                Mesh mesh = part.mInfo.mTemplate.mMesh;
                meshGo.GetComponent<MeshFilter>().sharedMesh = mesh;
                meshGo.GetComponent<MeshCollider>().sharedMesh = mesh;
                meshGo.GetComponent<MeshRenderer>().sharedMaterial = mats.MatBase;
                part.mMesh = meshGo.GetComponent<MeshOfPart>();
                part.mMesh.mPart = part;
                part.renderersToPaint = new List<Renderer>();

                // The root part lies in the front row, the other parts in a row behind it, clear of the parts that stay on it.
                part.locatorOnTable = Locator("table " + s.ID, locators, new Vector3(parts.Count * 0.1f - 0.25f, 0f, parent == null ? -0.15f : -0.3f));
                part.locatorExploaded = Locator("exploded " + s.ID, locators, s.Offset * 2f + new Vector3(0f, 0.1f, 0f));
                part.locatorExtraction = Locator("extraction", part.transform, new Vector3(0f, 0.05f, 0f));
                foreach (System.Type kind in s.Minors)
                {
                    // A screw or a pin is clicked (a collider and an outline), a falling piece only moves.
                    bool held = kind.IsSubclassOf(typeof(MinorElement));
                    GameObject minor = Make.Go(s.ID + " " + kind.Name, meshGo.transform, typeof(MeshFilter), typeof(MeshRenderer));
                    minor.transform.localPosition = new Vector3(0f, 0.03f * part.mMinorElements.Count, 0f);
                    if (held)
                    {
                        minor.AddComponent<BoxCollider>().size = Vector3.one * 0.01f;
                        minor.AddComponent<Outlinable>();
                    }
                    minor.AddComponent(kind);
                    minor.GetComponent<MeshFilter>().sharedMesh = Box(0.005f, state);
                    minor.GetComponent<MeshRenderer>().sharedMaterial = mats.MatBase;
                    Transform to = Locator(minor.name + " out", meshGo.transform, minor.transform.localPosition + new Vector3(0f, 0f, 0.03f));
                    if (held)
                    {
                        MinorElement element = minor.GetComponent<MinorElement>();
                        element.RemoveTo = to;
                        part.mMinorElements.Add(element);
                        if (element is MinorPunch punch)
                            punch.ProgressCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
                    }
                    else
                    {
                        MinorRemove piece = minor.GetComponent<MinorRemove>();
                        piece.RemoveTo = to;
                        part.mMinorRemoves.Add(piece);
                    }
                }
                parts.Add(s.ID, part);
                gun.Configuration.Add(part);
            }
            foreach (PartSpec s in specs)
                foreach (string first in s.RemoveFirst)
                    parts[s.ID].RemoveFirst.Add(parts[first]);

            gun.mRootPart = parts[specs[0].ID];
            gun.mRootPart.mMesh.gameObject.AddComponent<Animator>();
            gun.mRootPart.mMesh.gameObject.AddComponent<GunAnimator>();
            Transform barrel = parts["barrel"].mMesh.transform;
            Locator(t.GunAnimationData.MuzzleLocatorName, barrel, new Vector3(0.1f, 0f, 0f));
            if (t.Tags.Contains(TagOfGun.Pistol))
            {
                Port rail = Make.Go<Port>("Rail", gun.mRootPart.mMesh.transform);
                rail.PortName = "Rail";
                rail.CompatibleAttachments = new[] { AtTemplate.LaserSight1, AtTemplate.PintyGreenLaser };
                rail.attachmentsOnCustomizationTable = new List<AttachmentOnCustomizationTable>();
                gun.mRootPart.PortsForAttachments.Add(rail);
                gun.Ports.Add(rail);
            }
            t.Prefab = prefab;
            Guns.Add(t);
            return t;
        }

        /// <summary>The template of the gun's part of that ID.</summary>
        public static Template PartTemplate(TemplGun gun, string id) => gun.Prefab.GetComponentInChildren<Gun>().Configuration.Find(p => p.mTemplate.PartID == id).mTemplate;

        private static Template PartTemplate(TemplGun gun, string key, PartSpec s, MaterialSet mats, GameObject prefab)
        {
            Template t = ScriptableObject.CreateInstance<Template>();
            t.name = gun.GunID + " " + s.ID;
            t.GunTemplate = gun;
            t.GunPrefab = prefab;
            t.PartID = s.ID;
            t.LocKeyPartName = "Parts/" + key + "_" + s.ID.ToUpperInvariant();
            t.LocKeyDescr = "Parts/PART_DESC";
            t.Price = s.Price;
            t.UISprite = BlankSprite;
            t.mMesh = Box(0.02f, new Color32((byte)Coating.CleanStock, (byte)Surface.PolishedPainted, (byte)MainPaint.Treated, 255));
            t.mMesh.name = t.name;
            t.mMatSet = mats;
            t.mSubstance = s.Substance;
            t.mGroup = s.Group;
            t.CanBePainted = s.Substance != Substance.wood;
            return t;
        }

        private static Material Mat(string name) => new Material(PaintedShader) { name = name };

        private static Transform Locator(string name, Transform parent, Vector3 position)
        {
            Transform t = Make.Go(name, parent).transform;
            t.localPosition = position;
            return t;
        }

        /// <summary>A placeholder mesh: a box of that half size, every vertex in the colour that carries the part's
        /// coating (red), surface (green) and paint (blue).</summary>
        private static Mesh Box(float h, Color32 colour)
        {
            Mesh m = new Mesh();
            Vector3[] v = new Vector3[8];
            for (int i = 0; i < 8; i++)
                v[i] = new Vector3((i & 1) == 0 ? -h : h, (i & 2) == 0 ? -h : h, (i & 4) == 0 ? -h : h);
            m.vertices = v;
            m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            Color32[] c = new Color32[8];
            for (int i = 0; i < 8; i++)
                c[i] = colour;
            m.colors32 = c;
            m.RecalculateBounds();
            m.RecalculateNormals();
            return m;
        }
    }
}
