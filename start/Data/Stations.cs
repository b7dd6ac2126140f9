// The data that the cleaning, sandblasting, bluing, wood finish and painting stations rest on: three starting
// contracts (a pistol whose magazine and recoil spring come dirty and whose slide and barrel come rusty; a shotgun whose
// wooden stock and forend come rusty; a sound shotgun to be painted in a colour and given a sticker), the stickers and
// the mark of where one can go, and what the guns' placeholder parts lack for these stations (normals, which the blend
// tools' vertex colours are weighed by; places for stickers on the parts that can be painted).
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static readonly List<Sticker> Stickers = new List<Sticker>();
        /// <summary>The mark that shows where a sticker can go.</summary>
        public static Sticker StickerMark;
        private static bool stationsBuilt;

        /// <summary>Adds the stations' data once per run, registered with the lists that the game reads.</summary>
        public static void BuildStations()
        {
            if (stationsBuilt)
                return;
            stationsBuilt = true;
            foreach (TemplGun gun in Guns)
                foreach (Part p in gun.Prefab.GetComponentInChildren<Gun>().Configuration)
                    p.mTemplate.CanReceiveSticker = p.mTemplate.CanBePainted;

            GameObject refinish = Contract("PISTOL_REFINISH", Pistol, 450, 100);
            refinish.GetComponent<Quest>().PartsInitialQuality = new PartsQuality
            {
                DirtyParts = new PartsQualContainer(new List<Template> { PartTemplate(Pistol, "magazine"), PartTemplate(Pistol, "recoil_spring") }, 2),
                RustedParts = new PartsQualContainer(new List<Template> { PartTemplate(Pistol, "slide"), PartTemplate(Pistol, "barrel") }, 2),
            };
            GameObject wood = Contract("SHOTGUN_WOOD", Shotgun, 350, 80);
            wood.GetComponent<Quest>().PartsInitialQuality.RustedParts = new PartsQualContainer(new List<Template> { PartTemplate(Shotgun, "stock"), PartTemplate(Shotgun, "forend") }, 2);
            GameObject paint = Contract("SHOTGUN_PAINT", Shotgun, 300, 50);
            paint.GetComponent<Quest>().RequiredPainting.requiredPaintingData.AddRange(new[]
            {
                new RequiredPaintingData { RequiredPainting = PaintingType.Color, partsToPaint = 1 },
                new RequiredPaintingData { RequiredPainting = PaintingType.Sticker, partsToPaint = 1 },
            });
            StartingContracts.AddRange(new[] { refinish, wood, paint });

            Sticker NewSticker(string name)
            {
                Sticker sticker = ScriptableObject.CreateInstance<Sticker>();
                sticker.name = name;
                sticker.ID = Stickers.Count;
                sticker.mAlbedoTex = sticker.mSmMetTex = BlankSprite.texture;
                sticker.mSprite = BlankSprite;
                return Make.Set(sticker, "stickerNameLocKey", "Stickers/" + name.ToUpperInvariant());
            }
            Stickers.Add(NewSticker("Eagle"));
            Stickers.Add(NewSticker("Skull"));
            StickerMark = NewSticker("Mark");
        }
    }
}
