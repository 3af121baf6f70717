// Stand-in for Simple Sprite Packer's SPSpriteInfo: an empty serializable class that SPAction holds.
namespace SimpleSpritePacker
{
    [System.Serializable]
    public class SPSpriteInfo
    {
    }
}
