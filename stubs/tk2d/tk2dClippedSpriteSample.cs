// Stand-in for 2D Toolkit's tk2dClippedSpriteSample (tk2d 1.x sample), a clipped sprite.
public class tk2dClippedSpriteSample : tk2dBaseSprite
{
}
