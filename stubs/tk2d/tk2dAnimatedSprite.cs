// Stand-in for tk2d's tk2dAnimatedSprite: a sprite that plays an animation clip; it holds whether one plays.
public class tk2dAnimatedSprite : tk2dSprite
{
	public bool Playing { get; set; }
}
