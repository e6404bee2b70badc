using UnityEngine;

/// <summary>
/// A pack tile, with its banner (new, sale, hot) and the hidden mark of the manage list.
/// </summary>
public class PackGroup : PackBase
{
    public tk2dTextMesh LabelBanner;
    public tk2dSprite SpriteBanner;
    public GameObject GoBanner;
    public GameObject GoSpriteHidden;
}
