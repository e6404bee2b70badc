// A preview loaded by PacksBehaviour.LoadTexturePreview, kept so it can be unloaded later.
public class TexturePreviewLoad
{
    public PackDataBase packDataBase;
}
