using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{

    /// <summary>
    /// Places tiles by the type in their TileInfo and re-picks road and border pieces from their
    /// neighbours.
    /// </summary>
    public static class TilePlacer   {


        /// <summary>
        /// Returns the tileId to streetImgGrp
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="streetGrpId"></param>
        /// <returns></returns>
        public static int GetTileIdByStreetGrpId(tk2dTileMap tileMap, int streetGrpId)
        {
            // -2 means no map or no matching info. -1 means no group was asked for.
            if (tileMap == null) { return -2; }
            if (streetGrpId <= -1) { return -1; }

            // Type 2 marks street tiles.
            int i_TileType = 2;
            int iGrpId = streetGrpId;

            TileInfo[] infos = tileMap.GetTileInfos();
            // The index into the tile infos is the tile id. The first type-2 info with this group
            // wins.
            for (int i = 0; i < infos.Length; i++)
            {
                // For flagVal 0x03020700 the type is 2, the group is 7 and the piece mask is 3.
                int info1 = (infos[i].flagVal & 0x00ff0000) >> 16;
                int info2 = (infos[i].flagVal & 0x0000ff00) >> 8;
                if (info1 == i_TileType && info2 == iGrpId)
                {
                    return i;
                }
            }
            return -2;
        }

        /// <summary>
        /// Returns the TileInfo to coordinates.
        /// TileType has to be 2 i.e. Street
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="layerId"></param>
        /// <param name="outInfo"></param>
        /// <returns></returns>
        public static bool GetIsStreet(tk2dTileMap tileMap, int x, int y, int layerId, out TileInfo outInfo)
        {
            return GetIsType(tileMap, x, y, layerId, 
                tk2dTileInfoPlaceFunc.PLACEFUNC_STREET, out outInfo);
        }
        /// <summary>
        /// Returns the TileInfo to coordinates.
        /// TileType has to be 3 i.e. Border
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="layerId"></param>
        /// <param name="outInfo"></param>
        /// <returns></returns>
        public static bool GetIsBorder(tk2dTileMap tileMap, int x, int y, int layerId, out TileInfo outInfo)
        {
            return GetIsType(tileMap, x, y, layerId,
                tk2dTileInfoPlaceFunc.PLACEFUNC_BORDER, out outInfo);
        }

        
        /// <summary>
        /// Returns the TileInfo to coordinates.
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="layerId"></param>
        /// <param name="func"></param>
        /// <param name="outInfo"></param>
        /// <returns></returns>
        private static bool GetIsType(tk2dTileMap tileMap, int x, int y, int layerId, tk2dTileInfoPlaceFunc func, out TileInfo outInfo)
        {
            // outInfo stays null on every false return.
            outInfo = null;
            // Off-map or bad-layer probes count as not this type, which the neighbour checks rely
            // on at the map edges.
            if (x >= 0 && x < tileMap.width && y >= 0 && y < tileMap.height && layerId >= 0 && layerId < tileMap.data.NumLayers)
            {
                Layer currentLayer = tileMap.Layers[layerId];
                if (currentLayer != null)
                {
                    int tileId = currentLayer.GetTile(x, y);
                    TileInfo info = tileMap.GetTileInfoForTileId(tileId);
                    if (info != null)
                    {
                        int info1 = (info.flagVal & 0x00ff0000) >> 16;
                        // Only the type is compared, so a tile of any group matches.
                        if (info1 == (int)func)
                        {
                            outInfo = info;
                            return true;
                        }
                    }
                }
            }

            return false;   // outInfo already null from above.
        }



        /// <summary>
        /// Returns the streetGrpId of the tileInfo to be found by the tileId.
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="iTileId"></param>
        /// <returns></returns>
        public static int GetStreetGrpIdByTileId(tk2dTileMap tileMap, int iTileId)
        {
            // Returns -1 both when the id has no info and when it is not a street.
            TileInfo info = tileMap.GetTileInfoForTileId(iTileId);
            if (info != null)
            {
                int type = (info.flagVal & 0x00ff0000) >> 16;
                int grpId = (info.flagVal & 0x0000ff00) >> 8;
                if (type == 2)
                {
                    return grpId;
                }
            }
            return -1;
        }



        /// <summary>
        /// Refurbishes entire array
        /// </summary>
        /// <param name="tileMap"></param>
        public static void Refurbish(tk2dTileMap tileMap)
        {
            if (tileMap == null)
                return;

            // Covers the whole map on every layer.
            for (int i = 0; i < tileMap.data.NumLayers; i++)
            {
                Refurbish(tileMap, 0, 0, tileMap.width, tileMap.height, i);
            }
        }
        /// <summary>
        /// Refurbishes the roads in the given map 
        /// at the spot x,y until x+width and y+height
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="layerId"></param>
        public static void Refurbish(tk2dTileMap tileMap, int x, int y, int width, int height, int layerId)
        {
            if (tileMap == null)
                return;

            // Only the upper bounds of x and y are checked here. Negative values are moved to 0
            // below.
            if (	x < tileMap.width
                 && y < tileMap.height
                 && width >= 1
                 && height >= 1
                 && layerId >= 0 && layerId < tileMap.data.NumLayers)
            {
                Layer currentLayer = tileMap.Layers[layerId];

                if (x < 0) { x = 0; }
                if (y < 0) { y = 0; }
                // Cuts the area so it ends at the map edge: map width 10, x 7 and width 5 give
                // width 3, covering columns 7–9.
                if (x + width >= tileMap.width) { width = tileMap.width - x; }
                if (y + height >= tileMap.height) { height = tileMap.height - y; }
                TileInfo iInfo;
                // Tiles are rewritten in place while later tiles read them as neighbours. This
                // holds because a new piece keeps its type, and the checks look only at type.
                for (int tmpY = y; tmpY < y + height; tmpY++)
                {
                    for (int tmpX = x; tmpX < x + width; tmpX++)
                    {
                        if (GetIsStreet(tileMap, tmpX, tmpY, layerId, out iInfo))
                        {
                            SplatStreet(tileMap, tmpX, tmpY, layerId, iInfo);
                        }
                        // The tile is read again after the street pass. A tile has a single type,
                        // so at most one branch places a piece.
                        if (GetIsBorder(tileMap, tmpX, tmpY, layerId, out iInfo))
                        {
                            SplatBorder(tileMap, tmpX, tmpY, layerId, iInfo);
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Splats the tile while the user is playing
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="layerId"></param>
        /// <param name="spriteId"></param>
        /// <param name="spriteOrientation"></param>
        /// <param name="bDisableRandom"></param>
        public static void SplatTileIngame(tk2dTileMap tileMap, int x, int y, int layerId, int spriteId, int spriteOrientation, bool bDisableRandom)
        {
            // SplatTileEditor only changes tile data. PostSync turns that data into meshes.
            SplatTileEditor(tileMap, x, y, layerId, spriteId, spriteOrientation, bDisableRandom);
            PostSync(tileMap, layerId);
        }

        /// <summary>
        /// Order matters here. The layer is optimised and render data created, then every road and
        /// border piece on the map is re-picked. Only then are all chunks force-rebuilt, so the
        /// meshes show the final pieces.
        /// </summary>
        public static void PostSync(tk2dTileMap tileMap, int layerId)
        {
            Layer currentLayer = tileMap.Layers[layerId];

            if (currentLayer != null)
            {
                currentLayer.Optimize();
            }

            BuilderUtil.CreateRenderData(tileMap, false);
            TilePlacer.Refurbish(tileMap);

            RenderMeshBuilder.Build(tileMap, true, true);
        }
        /// <summary>
        /// Splats the tile in the editor
        /// </summary>
        /// <param name="tileMap"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="layerId"></param>
        /// <param name="spriteId"></param>
        /// <param name="spriteOrientation"></param>
        /// <param name="bDisableRandom"></param>
        public static void SplatTileEditor(tk2dTileMap tileMap, int x, int y, int layerId, int spriteId, int spriteOrientation, bool bDisableRandom)
        {
            // These might not all be valid, but Layer has checks for it

            if (tileMap == null)
                return;

            if (x >= 0 && x < tileMap.width && y >= 0 && y < tileMap.height && layerId >= 0 && layerId < tileMap.data.NumLayers)
            {
                Layer l = tileMap.Layers[layerId];

                int iLinearIdx = 0;
                SpriteChunk c = l.FindChunkAndCoordinate(x, y, out iLinearIdx); // the chunk first needs to be loaded
                // The tile is already set here, and the switch below may overwrite it with a
                // picked piece.
                if (c.IsEmpty)
                {
                    c.spriteIds = null; // force chunk to be recalculated
                    l.SetTile(x, y, spriteId, spriteOrientation);
                    BuilderUtil.CreateRenderData(tileMap, true);
                }

                // A negative id clears the cell to -1, and neighbours are not re-picked here.
                if (spriteId <= -1)
                {
                    l.SetTile(x, y, -1, spriteOrientation);
                    return;
                }

                // Tiles with no info are not placed, apart from the write for an empty chunk
                // above.
                TileInfo info = tileMap.GetTileInfoForTileId(spriteId);
                if (info == null)
                {
                    return;
                }

                int type = (info.flagVal & 0x00ff0000) >> 16;
                // Cases follow the type byte, and unknown types are placed as given.
                switch (type)
                {
                    case 0: //Default
                        l.SetTile(x, y, spriteId, spriteOrientation);
                        break;
                    case 1: //Random
                        // With random disabled, the exact variant chosen is placed.
                        if (bDisableRandom)
                        {
                            l.SetTile(x, y, spriteId, spriteOrientation);
                        }
                        else
                        {
                            SplatTileRandom(tileMap, x, y, layerId, info, spriteOrientation);
                        }
                        break;
                    case 2: //Street
                        // Only this cell is picked. Neighbouring pieces are re-picked by
                        // Refurbish, which SplatTileIngame runs through PostSync.
                        SplatStreet(tileMap, x, y, layerId, info);
                        break;
                    case 3: //Border
                        SplatBorder(tileMap, x, y, layerId, info);
                        break;
                    default:
                        l.SetTile(x, y, spriteId, spriteOrientation);
                        break;
                }
            }
        }





        /// <summary>
        /// Identfies the TileInfo in the map and splats a new
        /// tile at x,y using random sprites of the same type from the spritecollection.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private static void SplatTileRandom(tk2dTileMap tileMap, int x, int y, int layerId, TileInfo info, int spriteOrientation)
        {
            // Picks uniformly among all tiles that share the type and group of info, including
            // info's own tile.
            if (tileMap == null)
                return;

            if (x >= 0 && x < tileMap.width && y >= 0 && y < tileMap.height && layerId >= 0 && layerId < tileMap.data.NumLayers && info != null)
            {
                Layer currentLayer = tileMap.Layers[layerId];

                int info1 = (info.flagVal & 0x00ff0000) >> 16;
                int info2 = (info.flagVal & 0x0000ff00) >> 8;

                List<int> list = new List<int>();
                TileInfo[] infos = tileMap.GetTileInfos();
                for (int i = 0; i < infos.Length; i++)
                {
                    // TileInfo does not override Equals, so this compares references. The else
                    // branch keeps the same index from being added twice.
                    if (info.Equals(infos[i]))
                    {
                        list.Add(i);
                    }
                    else
                    {
                       int tmp1 = (infos[i].flagVal & 0x00ff0000) >> 16;
                       int tmp2 = (infos[i].flagVal & 0x0000ff00) >> 8;
                       if (tmp1 == info1 && tmp2 == info2)
                       {
                           list.Add(i);
                       }
                    }
                }

                // With no candidates the cell is left unchanged.
                if (list.Count > 0)
                {
                    // The int overload excludes the upper bound, so indices run from 0 to Count -
                    // 1.
                    int randomNo = UnityEngine.Random.Range(0, list.Count);
                    currentLayer.SetTile(x, y, list[randomNo], spriteOrientation);
                }
            }
        }

        /// <summary>
        /// Identifies the TileInfo in the map and splats a new
        /// tile at x,y using the list of possible tiles.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private static void SplatStreet(tk2dTileMap tileMap, int x, int y, int layerId, TileInfo info)
        {
            if (tileMap == null || info == null)
                return;

            if (x >= 0 && x < tileMap.width && y >= 0 && y < tileMap.height && layerId >= 0 && layerId < tileMap.data.NumLayers)
            {
                Layer currentLayer = tileMap.Layers[layerId];

                int info1 = (info.flagVal & 0x00ff0000) >> 16; //Type
                int info2 = (info.flagVal & 0x0000ff00) >> 8; //Group
                //Make a list of possible candidates at this point
                TileInfo[] infos = tileMap.GetTileInfos();
                // Keyed by piece mask (bits 24–27, values 0–15). Dictionary.Add throws if two
                // infos of one type and group share a mask.
                Dictionary<int, int> possibleCandidates = new Dictionary<int, int>();
                for (int i = 0; i < infos.Length; i++)
                {
                    int tmp1 = (infos[i].flagVal & 0x00ff0000) >> 16;
                    int tmp2 = (infos[i].flagVal & 0x0000ff00) >> 8;
                    int tmp3 = (infos[i].flagVal & 0x0f000000) >> 24;
                    if (tmp1 == info1 && tmp2 == info2)
                    {
                        possibleCandidates.Add(tmp3, i);
                    }
                }

                //Own this variable with all properties.
                //Bump it like a techno tune at each possiblity.
                //Sequence is West, East, South, North.
                int ZERO = 0;
                // Street bits are west 1, east 2, south 4 and north 8. The row above (y - 1) sets
                // NORTH and the row below sets SOUTH, so a street with neighbours west and north
                // gives 9.
                int SOUTH = 4;
                int NORTH = 8;
                int EAST = 2;
                int WEST = 1;
                int myguest = 0;

                //Own this variable with tileInfos.
                //Simply set the values.
                TileInfo _ditto;
                // Neighbours count as streets whatever their group.
                if (x >= 1 && GetIsStreet(tileMap, x-1, y, layerId, out _ditto))
                {
                    myguest = myguest | WEST;
                }
                if (x < tileMap.width - 1 && GetIsStreet(tileMap, x+1, y, layerId, out _ditto))
                {
                    myguest = myguest | EAST;
                }
                if (y >= 1 && GetIsStreet(tileMap, x, y-1, layerId, out _ditto))
                {
                    myguest = myguest | NORTH;
                }
                if (y < tileMap.height - 1 && GetIsStreet(tileMap, x, y+1, layerId, out _ditto))
                {
                    myguest = myguest | SOUTH;
                }
                
                // A dead end with a single east or west neighbour takes the straight east–west
                // piece (3) when no piece for 1 or 2 exists. North–south works the same way below,
                // falling back to 12.
                if (myguest == EAST || myguest == WEST)
                {
                    if (!possibleCandidates.ContainsKey(myguest))
                    {
                        myguest = EAST | WEST;
                    }
                }
                if (myguest == NORTH || myguest == SOUTH)
                {
                    if (!possibleCandidates.ContainsKey(myguest))
                    {
                        myguest = NORTH | SOUTH;
                    }
                }

                // Falls back to the mask-0 piece, and with neither the cell keeps its tile.
                // Orientation is reset to 0.
                if (possibleCandidates.ContainsKey(myguest))
                {
                    currentLayer.SetTile(x, y, possibleCandidates[myguest], 0);
                }
                else if (possibleCandidates.ContainsKey(ZERO))
                {
                    currentLayer.SetTile(x, y, possibleCandidates[ZERO], 0);
                }
            }
        }

        /// <summary>
        /// Picks the border piece whose mask lists the sides with no border neighbour, from tiles
        /// of the same type and group.
        /// </summary>
        private static void SplatBorder(tk2dTileMap tileMap, int x, int y, int layerId, TileInfo info)
        {
            if (tileMap == null || info == null)
                return;

            if (x >= 0 && x < tileMap.width && y >= 0 && y < tileMap.height && layerId >= 0 && layerId < tileMap.data.NumLayers)
            {
                Layer currentLayer = tileMap.Layers[layerId];

                int info1 = (info.flagVal & 0x00ff0000) >> 16; //Type
                int info2 = (info.flagVal & 0x0000ff00) >> 8; //Group
                //Make a list of possible candidates at this point
                TileInfo[] infos = tileMap.GetTileInfos();
                Dictionary<int, int> possibleCandidates = new Dictionary<int, int>();
                for (int i = 0; i < infos.Length; i++)
                {
                    int tmp1 = (infos[i].flagVal & 0x00ff0000) >> 16;
                    int tmp2 = (infos[i].flagVal & 0x0000ff00) >> 8;
                    int tmp3 = (infos[i].flagVal & 0x0f000000) >> 24;
                    if (tmp1 == info1 && tmp2 == info2)
                    {
                        possibleCandidates.Add(tmp3, i);
                    }
                }

                //Own this variable with all properties.
                //Bump it like a techno tune at each possiblity.
                //Sequence is West, East, North, South.
                int SOUTH = 8;
                // Border bits differ from street bits here: north is 4 and south is 8. All sides
                // start set and each border neighbour clears its side, so neighbours west and east
                // leave 15 & ~1 & ~2 = 12.
                int NORTH = 4;
                int EAST = 2;
                int WEST = 1;
                int myguest = SOUTH | NORTH | EAST | WEST; //Bit 0-3 (hex)

                //Own this variable with tileInfos.
                //Simply set the values.
                TileInfo _ditto;
                if (x >= 1 && GetIsBorder(tileMap, x - 1, y, layerId, out _ditto))
                {
                    myguest = myguest & ~WEST;
                }
                if (x < tileMap.width - 1 && GetIsBorder(tileMap, x + 1, y, layerId, out _ditto))
                {
                    myguest = myguest & ~EAST;
                }
                // The row above (y - 1) clears SOUTH here, the reverse of the street mapping.
                if (y >= 1 && GetIsBorder(tileMap, x, y - 1, layerId, out _ditto))
                {
                    myguest = myguest & ~SOUTH;
                }
                if (y < tileMap.height - 1 && GetIsBorder(tileMap, x, y + 1, layerId, out _ditto))
                {
                    myguest = myguest & ~NORTH;
                }
    
                // Same fallback as streets: the mask-0 piece, or else the cell is unchanged.
                if (possibleCandidates.ContainsKey(myguest))
                {
                    currentLayer.SetTile(x, y, possibleCandidates[myguest], 0);
                }
                else if (possibleCandidates.ContainsKey(0))
                {
                    currentLayer.SetTile(x, y, possibleCandidates[0], 0);
                }
            }
        }


    }

}
