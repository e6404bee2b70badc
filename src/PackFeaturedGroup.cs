/// <summary>
/// A pack in the shop's featured bar. It shows the featured picture, and its header and price once
/// that picture is there.
/// </summary>
public class PackFeaturedGroup : PackBase
{
    public tk2dTextMesh LabelPrice;

    public override void OnSetTexturePreview()
    {
        base.OnSetTexturePreview();
        PackDataGroup pdg = ThePackDataBase as PackDataGroup;
        bool hasTexture = pdg != null && pdg.TextureFeatured != null;
        LabelHeader.gameObject.SetActive(hasTexture);
        LabelPrice.gameObject.SetActive(hasTexture);
        if (!hasTexture)
            return;

        LabelHeader.text = pdg.FeatureHeader ?? "";
        LabelHeader.maxChars = LabelHeader.text.Length;
        LabelHeader.Commit();

        LabelPrice.text = pdg.ShowPrice ? (pdg.Price ?? "") : "";
        LabelPrice.maxChars = LabelPrice.text.Length;
        LabelPrice.Commit();
    }
}
