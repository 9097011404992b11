using UnityEngine;

public static class TextureExtensions
{
    /// <summary>
    /// A download that gave no real image still yields a texture: the engine's 8x8 error texture.
    /// </summary>
    public static bool isBogus(this Texture2D _texture)
    {
        return _texture == null || (_texture.width == 8 && _texture.height == 8);
    }
}
