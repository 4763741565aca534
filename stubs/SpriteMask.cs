// Stand-in for the sprite-mask plug-in component: the rectangle it reveals.
using UnityEngine;

public class SpriteMask : MonoBehaviour
{
    public Rect maskSize;
}
