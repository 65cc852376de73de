/*
 * Builds Unity meshes for a tile map. Build walks each non-empty layer's grid of chunks. Unless
 * forced, it skips chunks whose sprite and color data are both clean. It clears each chunk's mesh
 * and passes non-empty chunks to BuildForChunk. BuildForChunk places each tile's sprite-definition
 * vertices at the tile's grid position, scaled and rotated, and remaps the UVs for flips; it
 * colors vertices by interpolating the color chunk's corner grid and sorts triangle indices into
 * one bucket per material. It then writes the vertices, UVs, colors and one submesh per used
 * material to the chunk mesh, and sets the renderer's materials and render queue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
    public static class RenderMeshBuilder
    {
        /// <summary>
        /// Orientation bits: bit 0 flips horizontally, bit 1 flips vertically, and bits 2-3 hold a
        /// rotation in 90-degree steps.
        /// </summary>
        private const int ORIENTATION_NONE = 0;
        private const int ORIENTATION_FLIP_H = 1;
        private const int ORIENTATION_FLIP_V = 2;
        private const int ORIENTATION_ROT_MASK = 12;
        private const int ORIENTATION_ROT_90 = 4;
        private const int ORIENTATION_ROT_180 = 8;
        private const int ORIENTATION_ROT_270 = 12;

        /// <summary>
        /// UV index tables, indexed by vertex index within a sprite definition; a flip swaps UV
        /// corners while the vertex positions stay unchanged.
        /// </summary>
        private static int[] s_uvRemappingOrig = new int[] { 0, 1, 2, 3 };
        private static int[] s_uvRemappingFlipH = new int[] { 1, 0, 3, 2 };
        private static int[] s_uvRemappingFlipV = new int[] { 2, 3, 0, 1 };
        private static int[] s_uvRemappingFlipHV = new int[] { 3, 2, 1, 0 };
        public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, ColorChunk colorChunk,
            bool useColor, bool skipPrefabs, int baseX, int baseY, int _RenderQueue)
        {
            // Outside the editor, prefab tiles never get mesh geometry, whatever the caller
            // passed.
            if (!CDralaviaAppInfo.IsInEditor())
            {
                if (!skipPrefabs)
                    skipPrefabs = true;
            }

            int[] uvRemapLookup = s_uvRemappingOrig;
            var meshVertices = new List<Vector3>();
            var meshColors = new List<Color>();
            var meshUvs = new List<Vector2>();

            int[] chunkSpriteIds = chunk.spriteIds;
            int[] chunkSpriteOrientations = chunk.spriteOrientations;

            Vector3 layoutTileSize = tileMap.data.tileSize;
            int numSprites = tileMap.spriteCollection.spriteDefinitions.Length;
            Object[] chunkTilePrefabs = tileMap.data.tilePrefabs;

            // This is computed before useColor may be cleared below, so a layer that asked for
            // color but has an empty color chunk still gets the channel's clear color instead of
            // white.
            Color32 zeroColor = (useColor && tileMap.ColorChannel != null) ? tileMap.ColorChannel.clearColor : Color.white;

            if (colorChunk == null || colorChunk.colors.Length == 0)
            {
                useColor = false;
            }

            int XLoopStart, XLoopEnd, XLoopIncr, YLoopStart, YLoopEnd, YLoopIncr;
            // The loops test with != rather than <, so the loop order may run in either direction
            // depending on the sort method.
            BuilderUtil.GetLoopOrder(tileMap.data.sortMethod, tileMap.partitionSizeX, tileMap.partitionSizeY,
                out XLoopStart, out XLoopEnd, out XLoopIncr, out YLoopStart, out YLoopEnd, out YLoopIncr);

            float xOffsetMultipler = 0.0f;
            float yOffsetMultiplier = 0.0f;
            tileMap.data.GetTileOffset(out xOffsetMultipler, out yOffsetMultiplier);

            // Valid buckets are sprite's materialIds
            List<int>[] buckets = new List<int>[tileMap.spriteCollection.materials.Length];
            for (int i = 0; i < buckets.Length; ++i) buckets[i] = new List<int>();

            // Colors are stored per tile corner, so a row of N tiles has N+1 color entries.
            int colorSize = tileMap.partitionSizeX + 1;
            for (int tileY = YLoopStart; tileY != YLoopEnd; tileY += YLoopIncr)
            {
                // The value is 1 on odd absolute rows and 0 on even ones; the X offset multiplier
                // then shifts only odd rows.
                float offsetX = ((baseY + tileY)) & 1;
                for (int tileX = XLoopStart; tileX != XLoopEnd; tileX += XLoopIncr)
                {
                    int spriteIdx = tileY * tileMap.partitionSizeX + tileX;
                    int currSprite = chunkSpriteIds[spriteIdx];
                    int currSpriteOrientation = chunkSpriteOrientations[spriteIdx];
                    switch (currSpriteOrientation & (ORIENTATION_FLIP_H | ORIENTATION_FLIP_V))
                    {
                        case ORIENTATION_NONE:
                            uvRemapLookup = s_uvRemappingOrig; break;
                        case ORIENTATION_FLIP_H:
                            uvRemapLookup = s_uvRemappingFlipH; break;
                        case ORIENTATION_FLIP_V:
                            uvRemapLookup = s_uvRemappingFlipV; break;
                        case ORIENTATION_FLIP_H | ORIENTATION_FLIP_V:
                            uvRemapLookup = s_uvRemappingFlipHV; break;
                    }

                    float currentTileRot = 0.0f;
                    switch (currSpriteOrientation & ORIENTATION_ROT_MASK)
                    {
                        case ORIENTATION_ROT_90: currentTileRot = 90.0f; break;
                        case ORIENTATION_ROT_180: currentTileRot = 180.0f; break;
                        case ORIENTATION_ROT_270: currentTileRot = 270.0f; break;
                    }

                    // Example: tile size (1,1), tileX 2, tileY 3 with an odd absolute row and
                    // multiplier 0.5 gives (2.5, 3, 0) before the spacing factor is applied.
                    Vector3 tilePos = new Vector3(
                        layoutTileSize.x * (tileX + (offsetX * xOffsetMultipler)),
                        layoutTileSize.y * (tileY),
                        0.0f); // z offset, not used atm

                    tilePos *= tileMap.m_SpacingFactor;




                    // Ids outside the sprite range, such as negative ones, produce no geometry.
                    if (currSprite >= 0 && currSprite < numSprites)
                    {
                        if (!skipPrefabs || chunkTilePrefabs[currSprite] == null)
                        {
                            // The tile id goes through SpriteDefinitionRemapping, so the
                            // definition index can differ from the id stored in the chunk.
                            tk2dSpriteDefinition def = tileMap.spriteCollection.spriteDefinitions[tileMap.SpriteDefinitionRemapping[currSprite]];

                            // vStart offsets this sprite's indices so that they point at its own
                            // vertices in the shared vertex list.
                            int vStart = meshVertices.Count;
                            for (int idx = 0; idx < def.positions.Length; ++idx)
                            {
                                if (useColor)
                                {
                                    // Corners 0 and 1 lie on row tileY and corners 2 and 3 on row
                                    // tileY+1, each pair at columns tileX and tileX+1.
                                    Color baseColor0 = colorChunk.colors[tileY * colorSize + tileX];
                                    Color baseColor1 = colorChunk.colors[tileY * colorSize + tileX + 1];
                                    Color baseColor2 = colorChunk.colors[(tileY + 1) * colorSize + tileX];
                                    Color baseColor3 = colorChunk.colors[(tileY + 1) * colorSize + (tileX + 1)];

                                    // The vertex is offset by untrimmedBoundsData[0] and then by
                                    // half a tile, and its range is mapped to 0..1 across the
                                    // tile; for tile width 1, p.x of -0.5 gives 0 and 0.5 gives 1,
                                    // and anything beyond is clamped.
                                    Vector3 p = def.positions[idx] - def.untrimmedBoundsData[0];
                                    Vector3 v = p + tileMap.data.tileSize * 0.5f;
                                    float lerp_x = Mathf.Clamp01(v.x / tileMap.data.tileSize.x);
                                    float lerp_y = Mathf.Clamp01(v.y / tileMap.data.tileSize.y);

                                    // Bilinear blend: interpolate along X on both corner rows,
                                    // then along Y between the two results.
                                    Color col0 = Color.Lerp(baseColor0, baseColor1, lerp_x);
                                    Color col1 = Color.Lerp(baseColor2, baseColor3, lerp_x);
                                    Color col = Color.Lerp(col0, col1, lerp_y);
                                    meshColors.Add(col);
                                }
                                else
                                {
                                    meshColors.Add(zeroColor);
                                }

                                Vector3 sp = def.positions[idx];
                                Vector3 s = def.untrimmedBoundsData[1];
                                // Uniform scale by the ratio of the two diagonal lengths; for a
                                // tile size of (1,1) and bounds of (2,2) the factor is 1.414/2.828
                                // = 0.5.
                                sp *= (layoutTileSize.magnitude / s.magnitude);

                                // The rotation about Z is applied after scaling and before the
                                // vertex is moved to tilePos, so the sprite turns around its own
                                // origin.
                                Quaternion rot = Quaternion.Euler(0, 0, currentTileRot);
                                
                                sp = rot * sp;
                                
                                meshVertices.Add(tilePos + sp);
                                meshUvs.Add(def.uvs[uvRemapLookup[idx]]);
                            }

                            // Triangles are grouped by the definition's material, so each material
                            // becomes at most one submesh.
                            List<int> currIndices = buckets[def.materialId];
                            for (int idx = 0; idx < def.indices.Length; ++idx)
                            {
                                currIndices.Add(vStart + def.indices[idx]);
                            }
                        }
                    }
                }
            } // for (y)
            if (chunk.mesh == null)
            {
                chunk.mesh = tileMap.GetOrCreateMesh();
            }
            // Vertices are assigned before any SetTriangles call because Unity checks triangle
            // indices against the current vertex count.
            chunk.mesh.vertices = meshVertices.ToArray();
			chunk.mesh.uv = meshUvs.ToArray();
			chunk.mesh.colors = meshColors.ToArray();

			// Generate submeshes for every material
			List<Material> mats = new List<Material>();
			int idxMaterial = 0;
            int idxSubmesh = 0;
			// idxMaterial follows the bucket index and idxSubmesh counts only the non-empty
			// buckets, so mats[n] is the material for submesh n.
			foreach (var v in buckets)
			{
				if (v.Count > 0)
				{
					mats.Add(tileMap.spriteCollection.materials[idxMaterial]);
                    // This sets the queue on the sprite collection's own material object, so it
                    // applies wherever that material is used.
                    mats[idxSubmesh].renderQueue = _RenderQueue;
					idxSubmesh++;
				}
                idxMaterial++;
			}
            // When no tile produced triangles, the submesh count and renderer materials stay as
            // they were.
            if (idxSubmesh > 0)
            {
                chunk.mesh.subMeshCount = idxSubmesh;
                chunk.gameObject.GetComponent<Renderer>().materials = mats.ToArray();
                
                idxSubmesh = 0;
                // This second pass visits the buckets in the same order as the first, which keeps
                // each submesh paired with its material.
                foreach (var v in buckets)
                {
                    if (v.Count > 0)
                    {
                        chunk.mesh.SetTriangles(v.ToArray(), idxSubmesh);
                        idxSubmesh++;
                    }
                }
            }

			chunk.mesh.RecalculateBounds();
			// Normals are recalculated only when render data is serialized; bounds are always
			// recalculated.
			if (tileMap.serializeRenderData)
			{
				chunk.mesh.RecalculateNormals();
			}
			MeshFilter meshFilter = chunk.gameObject.GetComponent<MeshFilter>();
			meshFilter.sharedMesh = chunk.mesh;
            // Through renderer.material, Unity gives this renderer its own instance of its first
            // material and applies the queue to it.
            Renderer renderer = chunk.gameObject.GetComponent<Renderer>();
            if (renderer != null)
					renderer.material.renderQueue = _RenderQueue;
        }

		public static void Build(tk2dTileMap tileMap, bool editMode, bool forceBuild)
		{
            // Outside the editor, every non-empty chunk is rebuilt regardless of its dirty flags.
            if (!CDralaviaAppInfo.IsInEditor())
            {
                editMode = true;
                forceBuild = true;
            }

            bool skipPrefabs = !editMode ? true : false;

            // Without forceBuild, only chunks whose sprite or color data are dirty get rebuilt.
            bool createNew = !forceBuild;
            int numLayers = tileMap.data.NumLayers;
			for (int layer = 0; layer < numLayers; ++layer)
			{
				Layer currLayer = tileMap.Layers[layer];
				if (currLayer.IsEmpty)
					continue;

                LayerInfo layerInfo = tileMap.data.Layers[layer];

				// Color needs both a non-empty color channel and the layer's own useColor flag.
				bool useColor = !tileMap.ColorChannel.IsEmpty && tileMap.data.Layers[layer].useColor;
				for (int j = 0; j < currLayer.numRows; ++j)
				{
					// baseY is the chunk's first tile row in the whole map; BuildForChunk needs it
					// for the odd-row parity.
					int baseY = j * currLayer.divY;
					for (int i = 0; i < currLayer.numColumns; ++i)
					{
						int baseX = i * currLayer.divX;
						SpriteChunk chunk = currLayer.GetChunk(i, j);
                        ColorChunk colorChunk = (tileMap.ColorChannel == null)?null:tileMap.ColorChannel.GetChunk(i, j);
                        bool colorChunkUpdated = (colorChunk!=null && colorChunk.Dirty);

                        if (createNew)
                        { 
                            if (!colorChunkUpdated && (!chunk.Dirty)) 
                                continue;
						}
                        // The mesh is cleared before the empty check, so a chunk that became empty
                        // ends up with no geometry.
                        if (chunk.mesh != null)
                        {
                            chunk.mesh.Clear();
                        }
                        if (chunk.IsEmpty)
                        {
                            continue; // mesh has already been cleared
                        }

                        // The condition reduces to editMode or not skipMeshGeneration; outside
                        // edit mode, skipped layers keep only the cleared mesh.
                        if (editMode || (!editMode && !layerInfo.skipMeshGeneration))
                        {
                            BuildForChunk(tileMap, chunk, colorChunk, useColor, skipPrefabs, baseX, baseY, layerInfo.m_RenderQueue);
                        }
                        if (chunk.mesh != null)
                        { 
                            tileMap.TouchMesh(chunk.mesh);
                        }
					} // foreach column
				} // foreach row
			
			} // foreach layer
		}
    }
}
