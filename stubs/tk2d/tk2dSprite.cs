// Stand-in for tk2dSprite (2D Toolkit): the plain sprite.
public class tk2dSprite : tk2dBaseSprite
{
}
