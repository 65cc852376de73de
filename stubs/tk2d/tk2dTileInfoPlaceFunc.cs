// Stand-in for tk2d's tk2dTileInfoPlaceFunc: how a tile is placed, the type byte of its tile info.
public enum tk2dTileInfoPlaceFunc
{
	PLACEFUNC_STREET = 2,
	PLACEFUNC_BORDER = 3
}
