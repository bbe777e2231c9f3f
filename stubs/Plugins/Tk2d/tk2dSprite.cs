// Stand-in of 2D Toolkit (sprite plug-in): tk2dSprite, a plain sprite.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
}
