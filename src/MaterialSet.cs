/*
 * Asset that groups a gun template with its base, dirty, rusted and damaged materials, a
 * weathering mask and a pattern scale; ToString summarises the name, template and base material.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Gunsmith/MaterialSet")]
public class MaterialSet : ScriptableObject  {
    private static int CLEANUP_TRESHOLD = 24;
    public TemplGun GunTemplate;
    public Material MatBase;
    public Material MatDirty;
    public Material MatRusted;
    public Material MatDamaged;
    public Texture2D WeatheringMask;
    public float PatternScale = 1f;

    public override string ToString () {
        return $"MaterialSet {name} for: {GunTemplate}, base mat: {MatBase}";
    }
}
