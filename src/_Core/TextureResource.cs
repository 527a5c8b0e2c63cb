using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// A texture handed round by TextureManager; converts to and from Texture2D.
    /// </summary>
    public class TextureResource
    {
        public Texture2D Texture;

        public TextureResource(Texture2D texture)
        {
            Texture = texture;
        }

        public static implicit operator Texture2D(TextureResource resource)
        {
            return resource.Texture;
        }

        public static implicit operator TextureResource(Texture2D texture)
        {
            return new TextureResource(texture);
        }
    }
}
