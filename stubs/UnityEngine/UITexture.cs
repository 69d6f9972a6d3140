// Stand-in for NGUI's UITexture (a third-party package no registry serves): not part of the tools.
using UnityEngine;

public class UITexture : MonoBehaviour
{
    /// <summary>"mainTexture:" holds the texture's guid; setting null removes it.</summary>
    public Texture mainTexture
    {
        get { return GetAsset<Texture>("mainTexture"); }
        set { SetAsset("mainTexture", value); }
    }
}
