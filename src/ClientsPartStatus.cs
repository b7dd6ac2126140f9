/*
 * Holds a serializable snapshot of one part's condition: whether it is missing or disassembled,
 * plus its coating, paint and surface. Both constructors set paint to Treated. The shorter
 * constructor also sets coating to CleanStock and surface to Polished.
 */
using System;

[Serializable]
public struct ClientsPartStatus
{
    public bool IsMissing;
    public bool IsDisassembled;

    public Coating mCoating;
    public MainPaint mPaint;
    public Surface mSurface;

    public ClientsPartStatus(bool isPartMissing, bool isPartDisassembled)
    {
        IsMissing = isPartMissing;
        IsDisassembled = isPartDisassembled;

        mCoating = Coating.CleanStock;
        mPaint = MainPaint.Treated;
        mSurface = Surface.Polished;
    }

    public ClientsPartStatus(bool isPartMissing, bool isPartDisassembled, Coating coating, Surface surface)
    {
        IsMissing = isPartMissing;
        IsDisassembled = isPartDisassembled;
        mCoating = coating;
        mPaint = MainPaint.Treated;
        mSurface = surface;
    }
}
