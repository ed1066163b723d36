// Stand-in for 2D Toolkit's tk2dSprite (tk2d 1.x), a plain sprite.
public class tk2dSprite : tk2dBaseSprite
{
}
