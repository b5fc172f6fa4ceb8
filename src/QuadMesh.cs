/*
 * Builds UI meshes as lists of axis-aligned rectangles, each carrying a color and two UV sets, for
 * simple, nine-sliced and tiled sprite layouts, and can intersect two such meshes. The
 * QuadMeshGeneration methods read a sprite's outer and inner UVs, border and padding plus the
 * image's pixel-adjusted rect, and overwrite a QuadMesh's quad list; QuadMesh then clears a
 * VertexHelper and passes every quad to it. Adding two meshes keeps only overlapping quad pairs,
 * each cut to the overlap, with the first mesh's UVs in channel 0 and the second's in channel 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

namespace PrivoTro.DragonFire {
    /// <summary>
    /// Immutable rectangle from minPos to maxPos with one color and two UV rectangles; Intersect
    /// and MergeWith rely on minPos not being greater than maxPos on either axis.
    /// </summary>
    public struct Quad {
        public readonly Color color;
        public readonly Vector2 minPos;
        public readonly Vector2 maxPos;
        public readonly Vector2 uvMin0; // 0 uv
        public readonly Vector2 uvMax0; // 0 uv
        public readonly Vector2 uvMin1; // 1 uv
        public readonly Vector2 uvMax1; // 1 uv

        /// <summary>
        /// With no UVs given, both UV sets copy the positions, so UV space equals position space.
        /// </summary>
        public Quad(Vector2 minPos, Vector2 maxPos, Color32 color) {
            this.minPos = minPos;
            this.maxPos = maxPos;
            this.color = color;
            this.uvMin0 = minPos;
            this.uvMax0 = maxPos;
            this.uvMin1 = minPos;
            this.uvMax1 = maxPos;
        }

        /// <summary>
        /// One UV rectangle is supplied and used for both channel 0 and channel 1.
        /// </summary>
        public Quad(Vector2 minPos, Vector2 maxPos, Color32 color, Vector2 uvMin, Vector2 uvMax) {
            this.minPos = minPos;
            this.maxPos = maxPos;
            this.color = color;
            this.uvMin0 = uvMin;
            this.uvMax0 = uvMax;
            this.uvMin1 = uvMin;
            this.uvMax1 = uvMax;
        }
        public Quad(Vector2 minPos, Vector2 maxPos, Color32 color, Vector2 uvMin0, Vector2 uvMax0, Vector2 uvMin1, Vector2 uvMax1) {
            this.minPos = minPos;
            this.maxPos = maxPos;
            this.color = color;
            this.uvMin0 = uvMin0;
            this.uvMax0 = uvMax0;
            this.uvMin1 = uvMin1;
            this.uvMax1 = uvMax1;
        }

        /// <summary>
        /// Calculates and returns the 2 uv vertechies that represents both of this or the given quads on the quad that results of an intersection.
        /// </summary>
        /// <param name="quad"></param>
        /// <returns>Interpolated quad</returns>
        public Quad MergeWith(Quad quad) {
            // The overlap is the larger of the two minimums and the smaller of the two maximums;
            // call Intersect first, since disjoint quads give a min above the max. Example: this
            // (0,0)-(10,10) and quad (5,0)-(15,10), both with UV (0,0)-(1,1), overlap at
            // (5,0)-(10,10), giving UV0 (0.5,0)-(1,1) and UV1 (0,0)-(0.5,1).
            return InterpolatedQuads(this, quad, Vector2.Max(this.minPos, quad.minPos), Vector2.Min(this.maxPos, quad.maxPos));
        }

        public bool IsVertexInQuad (Vector2 vertex) {
            // Edges count as inside: both comparisons on each axis are inclusive.
            if( this.minPos.x <= vertex.x && vertex.x <= this.maxPos.x
                && this.minPos.y <= vertex.y && vertex.y <= this.maxPos.y) {
                return true;
            }
            return false;
        }

        public bool Intersect(Quad quad) {
            Vector2 otherMin = Vector2.Max(this.minPos, quad.minPos);
            Vector2 otherMax = Vector2.Min(this.maxPos, quad.maxPos);

            // The overlap corners are already pulled inward toward this quad, so both fall inside
            // it only when the ranges overlap on both axes. Quads that merely share an edge count
            // as intersecting and give a zero-width overlap: (0,0)-(10,10) and (10,0)-(20,10)
            // overlap at (10,0)-(10,10).
            return IsVertexInQuad(otherMin) && IsVertexInQuad(otherMax);
        }

        public void AddToVertexHelper(VertexHelper vertexHelper) {
            vertexHelper.AddQuad(minPos, maxPos, color, uvMin0, uvMax0, uvMin1, uvMax1);
        }

        /// <summary>
        /// Re-maps the new rectangle into each source quad's channel 0 UVs; the result keeps
        /// quadA's color, puts A's UVs in channel 0 and B's in channel 1, and drops both sources'
        /// channel 1.
        /// </summary>
        private static Quad InterpolatedQuads(Quad quadA, Quad quadB, Vector2 minPos, Vector2 maxPos) {
            //---Interpolate A---
            Vector2 uvMinA = InterpolateVector(quadA.minPos, quadA.maxPos, quadA.uvMin0, quadA.uvMax0, minPos);
            Vector2 uvMaxA = InterpolateVector(quadA.minPos, quadA.maxPos, quadA.uvMin0, quadA.uvMax0, maxPos);

            //---Interpolate B---
            Vector2 uvMinB = InterpolateVector(quadB.minPos, quadB.maxPos, quadB.uvMin0, quadB.uvMax0, minPos);
            Vector2 uvMaxB = InterpolateVector(quadB.minPos, quadB.maxPos, quadB.uvMin0, quadB.uvMax0, maxPos);

            return new Quad(minPos, maxPos, quadA.color, uvMinA, uvMaxA, uvMinB, uvMaxB); 
        }
        /// <summary>
        /// Linear map of lerpX from the position range to the UV range on each axis; a zero-width
        /// or zero-height range returns uvMin for that axis instead of dividing by zero. Example:
        /// range 0..10, UV 0..1 and lerpX 5 give 0.5.
        /// </summary>
        private static Vector2 InterpolateVector(Vector2 minPos, Vector2 maxPos, Vector2 uvMin, Vector2 uvMax, Vector2 lerpX) {
            float dx = maxPos.x - minPos.x;
            float dy = maxPos.y - minPos.y;

            float x = (dx != 0) ? uvMin.x + (uvMax.x - uvMin.x) * (lerpX.x - minPos.x) / dx : uvMin.x;
            float y = (dy != 0) ? uvMin.y + (uvMax.y - uvMin.y) * (lerpX.y - minPos.y) / dy : uvMin.y;

            return new Vector2(x, y);
        }

        public override bool Equals(object obj) {
            // Equality compares positions and both UV sets but not color, so quads that differ
            // only in color are equal and share a hash code.
            return obj is Quad && this == (Quad)obj;
        }
        public override int GetHashCode() {
            return this.minPos.GetHashCode() ^ this.maxPos.GetHashCode() ^ this.uvMin0.GetHashCode()
                                ^ this.uvMax0.GetHashCode() ^ this.uvMin1.GetHashCode() ^ this.uvMax1.GetHashCode();
        }
        public static bool operator ==(Quad x, Quad y) {
            return x.minPos == y.minPos && x.maxPos == y.maxPos &&
                   x.uvMin0 == y.uvMin0 && x.uvMax0 == y.uvMax0 &&
                   x.uvMin1 == y.uvMin1 && x.uvMax1 == y.uvMax1;
        }
        public static bool operator !=(Quad x, Quad y) {
            return !(x == y);
        }
    }
    public class QuadMesh {
        /// <summary>
        /// Rendered in list order by AddToVertexHelper; the generation methods clear and refill it.
        /// </summary>
        public List<Quad> quads = new List<Quad>();

        public QuadMesh() {

        }

        public void AddToVertexHelper(VertexHelper vertexHelper) {
            // The helper is cleared first, so it ends up holding only this mesh's quads and
            // nothing added before.
            vertexHelper.Clear();
            foreach (Quad quad in quads) {
                quad.AddToVertexHelper(vertexHelper);
            }
        }

        /// <summary>
        /// Builds a new mesh from every pair of intersecting quads, one from each operand, in
        /// c1-major order; neither operand is changed, an empty operand gives an empty result, and
        /// n and m quads give at most n × m results, each with c1's quad color.
        /// </summary>
        public static QuadMesh operator +(QuadMesh c1, QuadMesh c2) {
            QuadMesh newQuadMesh = new QuadMesh();

            foreach (Quad quadA in c1.quads) {               
                foreach (Quad quadB in c2.quads) {
                    //---Check intersection---
                    if (quadA.Intersect(quadB)) {
                        //---Interpolate---
                        newQuadMesh.quads.Add(quadA.MergeWith(quadB));
                    }
                } 
            }
            return newQuadMesh;
        }

    }
    public static class QuadMeshGeneration {
        /// <summary>
        /// Scratch arrays shared by every GenerateSlicedSprite call; their contents matter only
        /// within one call.
        /// </summary>
        private static readonly Vector2[] s_VertScratch = new Vector2[4];
        private static readonly Vector2[] s_UVScratch = new Vector2[4];

        /// <summary>
        /// Generate Quad for a simple sprite.
        /// </summary>
        public static void GenerateSimpleSprite(QuadMesh quadMesh, Sprite sprite, Image image, Color color) {
            // Outer UV packed as (xMin, yMin, xMax, yMax), the same layout the other generators
            // read from GetOuterUV and GetInnerUV.
            var uv = DataUtility.GetOuterUV(sprite);
            Rect pixelAdjustedRect = image.GetPixelAdjustedRect();

            var lStart = new Vector2(uv.x, uv.y);
            var lEnd = new Vector2(uv.z, uv.w);
            // Earlier quads are dropped; the result is one quad over the whole pixel-adjusted rect
            // with the outer UVs in both channels.
            quadMesh.quads.Clear();

            quadMesh.quads.Add(new Quad(pixelAdjustedRect.min, pixelAdjustedRect.max, color, lStart, lEnd));
        }

        /// <summary>
        /// Generate Quad for a sliced sprite.
        /// </summary>
        public static void GenerateSlicedSprite(QuadMesh quadMesh, Sprite sprite, Vector4 offset, Image image, Color color, float pixelsPerUnit) {
            Vector4 outer = DataUtility.GetOuterUV(sprite);
            Vector4 inner = DataUtility.GetInnerUV(sprite);
            Vector4 padding = DataUtility.GetPadding(sprite);
            Vector4 border = sprite.border;

            //---Resize inner rect with offset---
            inner += new Vector4((outer.z - outer.x) * offset.x, (outer.w - outer.y) * offset.y, -(outer.z - outer.x) * offset.z, -(outer.w - outer.y) * offset.w);

            Rect rect = image.GetPixelAdjustedRect();
            // Borders go from sprite pixels to rect units by pixelsPerUnit, then are scaled down
            // if they exceed the rect.
            border = GetAdjustedBorders(border / pixelsPerUnit, rect);

            padding /= pixelsPerUnit;

            // Four position stops per axis: 0 is the padding edge, 1 the near border edge, 2 the
            // far border edge and 3 the far padding edge, first relative to the rect's lower left,
            // then shifted by rect.x and rect.y.
            s_VertScratch[0] = new Vector2(padding.x, padding.y);
            s_VertScratch[3] = new Vector2(rect.width - padding.z, rect.height - padding.w);

            s_VertScratch[1].x = border.x;
            s_VertScratch[1].y = border.y;

            s_VertScratch[2].x = rect.width - border.z;
            s_VertScratch[2].y = rect.height - border.w;

            for (int i = 0; i < 4; i++) {
                s_VertScratch[i].x += rect.x;
                s_VertScratch[i].y += rect.y;
            }

            // UV stops match the position stops: outer min, inner min, inner max, outer max.
            s_UVScratch[0] = new Vector2(outer.x, outer.y);
            s_UVScratch[1] = new Vector2(inner.x, inner.y);
            s_UVScratch[2] = new Vector2(inner.z, inner.w);
            s_UVScratch[3] = new Vector2(outer.z, outer.w);

            quadMesh.quads.Clear();
            // Nine quads, one per pair of adjacent stops on each axis, added column by column;
            // cell (1,1) is the center.
            for (int x = 0; x < 3; ++x) {
                int x2 = x + 1;

                for (int y = 0; y < 3; ++y) {
                    int y2 = y + 1;
                    quadMesh.quads.Add(new Quad(new Vector2(s_VertScratch[x].x, s_VertScratch[y].y), new Vector2(s_VertScratch[x2].x, s_VertScratch[y2].y), 
                                                color, new Vector2(s_UVScratch[x].x, s_UVScratch[y].y), new Vector2(s_UVScratch[x2].x, s_UVScratch[y2].y)));         
                }
            }
        }

        public static void GenerateTiledSprite(QuadMesh quadMesh, Sprite sprite, bool roundTiles, Image image, Color color, float pixelsPerUnit) {
            // roundTiles picks a tile count that fills the region exactly; otherwise tiles keep
            // their size and the last row and column are cut.
            if (roundTiles) {
                GenerateRoundedTiledSprite(quadMesh, sprite, image, color, pixelsPerUnit);
            } else {
                GenerateNormalTiledSprite(quadMesh, sprite, image, color, pixelsPerUnit);
            }
        }

        /// <summary>
        /// NOTE:borderImage shape on ui to non border shape.
        /// Generate Quad for a tiled sprite.
        /// </summary>
        private static void GenerateNormalTiledSprite(QuadMesh quadMesh, Sprite sprite, Image image, Color color, float pixelsPerUnit) {
            Vector4 outer, inner, border;
            Vector2 spriteSize;
            var hasBorder = false;

            outer = DataUtility.GetOuterUV(sprite);
            inner = DataUtility.GetInnerUV(sprite);
            border = sprite.border;
            spriteSize = sprite.rect.size;

            // Whether border strips and corners are added depends on the raw sprite border, before
            // any pixelsPerUnit division or fitting.
            hasBorder = (sprite.border.sqrMagnitude > 0);

            Rect rect = image.GetPixelAdjustedRect();
            // Tile size is the sprite's center area in pixels divided by pixelsPerUnit.
            float tileWidth = (spriteSize.x - border.x - border.z) / pixelsPerUnit;
            float tileHeight = (spriteSize.y - border.y - border.w) / pixelsPerUnit;
            border = GetAdjustedBorders(border / pixelsPerUnit, rect);

            var uvMin = new Vector2(inner.x, inner.y);
            var uvMax = new Vector2(inner.z, inner.w);

            UIVertex vertex = UIVertex.simpleVert;
            vertex.color = color;

            float xMin = border.x;
            float xMax = rect.width - border.z;
            float yMin = border.y;
            float yMax = rect.height - border.w;

            quadMesh.quads.Clear();

            Vector2 uvMaxTile = uvMax;
            // A center with no width or height falls back to one tile spanning the whole inner
            // region; when that span is zero the loops below do not run, since start already
            // equals end.
            if (tileWidth <= 0) {
                tileWidth = xMax - xMin;
            }

            if (tileHeight <= 0) {
                tileHeight = yMax - yMin;
            }

            // Min to max max range for tiled region in coordinates relative to lower left corner.
            float xStart = xMin;
            float yStart = yMin;

            for (float yStartOffset = yStart; yStartOffset < yMax; yStartOffset += tileHeight) {
                float yEnd = yStartOffset + tileHeight;
                // Clamp to the tile borders if there is a border
                if (yEnd > yMax) {
                    // The last row is cut at yMax and its top UV shrinks by the same fraction:
                    // with tile height 10 and 5 units left, uvMaxTile.y lands halfway between
                    // uvMin.y and uvMax.y.
                    uvMaxTile.y = uvMin.y + (uvMax.y - uvMin.y) * (yMax - yStartOffset) / (yEnd - yStartOffset);
                    yEnd = yMax;
                }
                // The x UV is reset for every row because the previous row's last column cut it;
                // the y cut needs no reset since only the last row sets it.
                uvMaxTile.x = uvMax.x;
                for (float xStartOffset = xStart; xStartOffset < xMax; xStartOffset += tileWidth) {
                    float xEnd = xStartOffset + tileWidth;

                    // Clamp to the tile borders if there is a border
                    if (xEnd > xMax) {
                        uvMaxTile.x = uvMin.x + (uvMax.x - uvMin.x) * (xMax - xStartOffset) / (xEnd - xStartOffset);
                        xEnd = xMax;
                    }
                    // Center tiles use the same UV rect in both channels.
                    quadMesh.quads.Add(new Quad(new Vector2(xStartOffset, yStartOffset) + rect.position, new Vector2(xEnd, yEnd) + rect.position, color, uvMin, uvMaxTile, uvMin, uvMaxTile));
                }
            }
            if (hasBorder) {
                uvMaxTile = uvMax;
                // Left and right strips repeat per row beside the center; channel 0 spans from the
                // outer edge to the inner UV edge, channel 1 holds the full inner UV rect.
                for (float yStartOffset = yMin; yStartOffset < yMax; yStartOffset += tileHeight) {
                    float yEnd = yStartOffset + tileHeight;

                    // Clamp to the tile borders if there is a border
                    if (yEnd > yMax) {
                        uvMaxTile.y = uvMin.y + (uvMax.y - uvMin.y) * (yMax - yStartOffset) / (yEnd - yStartOffset);
                        yEnd = yMax;
                    }
                    quadMesh.quads.Add(new Quad(new Vector2(0, yStartOffset) + rect.position, new Vector2(xMin, yEnd) + rect.position, color, new Vector2(outer.x, uvMin.y), new Vector2(uvMin.x, uvMaxTile.y), uvMin, uvMax));
                    quadMesh.quads.Add(new Quad(new Vector2(xMax, yStartOffset) + rect.position, new Vector2(rect.width, yEnd) + rect.position, color, new Vector2(uvMax.x, uvMin.y), new Vector2(outer.z, uvMaxTile.y), uvMin, uvMax));
                }

                // Bottom and top along border
                uvMaxTile = uvMax;
                // Bottom and top strips repeat per column and are cut the same way as the center
                // columns.
                for (float xStartOffset = xMin; xStartOffset < xMax; xStartOffset += tileWidth) {
                    float xEnd = xStartOffset + tileWidth;

                    // Clamp to the tile borders if there is a border
                    if (xEnd > xMax) {
                        uvMaxTile.x = uvMin.x + (uvMax.x - uvMin.x) * (xMax - xStartOffset) / (xEnd - xStartOffset);
                        xEnd = xMax;
                    }
                    quadMesh.quads.Add(new Quad(new Vector2(xStartOffset, 0) + rect.position, new Vector2(xEnd, yMin) + rect.position, color, new Vector2(uvMin.x, outer.y), new Vector2(uvMaxTile.x, uvMin.y), uvMin, uvMax));
                    quadMesh.quads.Add(new Quad(new Vector2(xStartOffset, yMax) + rect.position, new Vector2(xEnd, rect.height) + rect.position, color, new Vector2(uvMin.x, uvMax.y), new Vector2(uvMaxTile.x, outer.w), uvMin, uvMax));
                }
                // The four corners are not tiled: each is one quad from the rect edge to the
                // border, using the outer-to-inner UV corner.
                quadMesh.quads.Add(new Quad(new Vector2(0, 0) + rect.position, new Vector2(xMin, yMin) + rect.position, color, new Vector2(outer.x, outer.y), new Vector2(uvMin.x, uvMin.y), uvMin, uvMax));
                quadMesh.quads.Add(new Quad(new Vector2(xMax, 0) + rect.position, new Vector2(rect.width, yMin) + rect.position, color, new Vector2(uvMax.x, outer.y), new Vector2(outer.z, uvMin.y), uvMin, uvMax));
                quadMesh.quads.Add(new Quad(new Vector2(0, yMax) + rect.position, new Vector2(xMin, rect.height) + rect.position, color, new Vector2(outer.x, uvMax.y), new Vector2(uvMin.x, outer.w), uvMin, uvMax));
                quadMesh.quads.Add(new Quad(new Vector2(xMax, yMax) + rect.position, new Vector2(rect.width, rect.height) + rect.position, color, new Vector2(uvMax.x, uvMax.y), new Vector2(outer.z, outer.w), uvMin, uvMax));
            }
        }

        /// <summary>
        /// NOTE:borderImage shape on ui to non border shape.
        /// Generate Quad for a rounded tiled ssprite.
        /// </summary>
        private static void GenerateRoundedTiledSprite(QuadMesh quadMesh, Sprite sprite, Image image, Color color, float pixelsPerUnit) {
            Vector4 outer, inner, border;
            Vector2 spriteSize;
            var hasBorder = false;

            outer = DataUtility.GetOuterUV(sprite);
            inner = DataUtility.GetInnerUV(sprite);
            border = sprite.border;
            spriteSize = sprite.rect.size;

            hasBorder = (sprite.border.sqrMagnitude > 0);

            Rect rect = image.GetPixelAdjustedRect();
            float tileWidth = (spriteSize.x - border.x - border.z) / pixelsPerUnit;
            float tileHeight = (spriteSize.y - border.y - border.w) / pixelsPerUnit;
            border = GetAdjustedBorders(border / pixelsPerUnit, rect);

            var uvMin = new Vector2(inner.x, inner.y);
            var uvMax = new Vector2(inner.z, inner.w);

            UIVertex vertex = UIVertex.simpleVert;
            vertex.color = color;

            float xMin = border.x;
            float xMax = rect.width - border.z;
            float yMin = border.y;
            float yMax = rect.height - border.w;

            quadMesh.quads.Clear();

            if (tileWidth <= 0) {
                tileWidth = xMax - xMin;
            }

            if (tileHeight <= 0) {
                tileHeight = yMax - yMin;
            }

            float uvW = xMax - xMin;
            float uvH = yMax - yMin;

            // Tile count is the region divided by the natural tile size, rounded to the nearest
            // integer and at least 1; the tile size is then stretched so the count fills the
            // region exactly. Example: region 27 and natural tile 10 give 2.7, rounded to 3 tiles
            // of 9.
            int tileCntX = Mathf.Max(Mathf.RoundToInt(uvW / tileWidth), 1);
            int tileCntY = Mathf.Max(Mathf.RoundToInt(uvH / tileHeight), 1);

            tileWidth = uvW / tileCntX;
            tileHeight = uvH / tileCntY;

            //----Draw middle----
            for (int y = 0; y < tileCntY; ++y) {
                float yStart = yMin + y * tileHeight;
                float yEnd = yMin + (y + 1) * tileHeight;

                for (int x = 0; x < tileCntX; ++x) {
                    float xStart = xMin + x * tileWidth;
                    float xEnd = xMin + (x + 1) * tileWidth;

                    // Every tile, the last included, shows the full inner UV rect, so no tile is
                    // cut.
                    quadMesh.quads.Add(new Quad(new Vector2(xStart, yStart) + rect.position, new Vector2(xEnd, yEnd) + rect.position, color, uvMin, uvMax));
                }
            }

            if (hasBorder) {
                //----Draw sides----
                for (int y = 0; y < tileCntY; ++y) {
                    float yStart = yMin + y * tileHeight;
                    float yEnd = yMin + (y + 1) * tileHeight;

                    quadMesh.quads.Add(new Quad(new Vector2(0, yStart) + rect.position, new Vector2(xMin, yEnd) + rect.position, color, new Vector2(outer.x, uvMin.y), new Vector2(uvMin.x, uvMax.y), uvMin, uvMax));
                    quadMesh.quads.Add(new Quad(new Vector2(xMax, yStart) + rect.position, new Vector2(rect.width, yEnd) + rect.position, color, new Vector2(uvMax.x, uvMin.y), new Vector2(outer.z, uvMax.y), uvMin, uvMax));

                }

                //----Draw top/bottom----
                for (int x = 0; x < tileCntX; ++x) {
                    float xStart = xMin + x * tileWidth;
                    float xEnd = xMin + (x + 1) * tileWidth;

                    quadMesh.quads.Add(new Quad(new Vector2(xStart, 0) + rect.position, new Vector2( xEnd, yMin) + rect.position, color, new Vector2(uvMin.x, outer.y), new Vector2(uvMax.x, uvMin.y), uvMin, uvMax));
                    quadMesh.quads.Add(new Quad(new Vector2(xStart, yMax) + rect.position, new Vector2(xEnd, rect.height) + rect.position, color, new Vector2(uvMin.x, uvMax.y), new Vector2(uvMax.x, outer.w), uvMin, uvMax));
                }
                //----Draw corners----
                quadMesh.quads.Add(new Quad(new Vector2(0, 0) + rect.position, new Vector2(xMin, yMin) + rect.position, color, new Vector2(outer.x, outer.y), new Vector2(uvMin.x, uvMin.y), uvMin, uvMax));
                quadMesh.quads.Add(new Quad(new Vector2(xMax, 0) + rect.position, new Vector2(rect.width, yMin) + rect.position, color, new Vector2(uvMax.x, outer.y), new Vector2(outer.z, uvMin.y), uvMin, uvMax));
                quadMesh.quads.Add(new Quad(new Vector2(0, yMax) + rect.position, new Vector2(xMin, rect.height) + rect.position, color, new Vector2(outer.x, uvMax.y), new Vector2(uvMin.x, outer.w), uvMin, uvMax));
                quadMesh.quads.Add(new Quad(new Vector2(xMax, yMax) + rect.position, new Vector2(rect.width, rect.height) + rect.position, color, new Vector2(uvMax.x, uvMax.y), new Vector2(outer.z, outer.w), uvMin, uvMax));
            }
        }

        /// <summary>
        /// Return border UV :
        /// Returns adjusted border uv if the given border is large enough to hold it. 
        /// Or returns scaled up uv that fits.
        /// </summary>
        private static Vector4 GetAdjustedBorders(Vector4 border, Rect rect) {
            // Index 0 is the x axis and 1 the y axis; border[i] is the left or bottom border and
            // border[i + 2] the right or top.
            for (int i = 0; i <= 1; i++) {
                float combinedBorders = border[i] + border[i + 2];
                // Both borders are scaled, keeping their ratio, only when together they exceed the
                // rect size. Example: width 50 with borders 40 and 20 gives ratio 50/60, so 33.3
                // and 16.7. A zero total is skipped so the ratio never divides by zero.
                if (rect.size[i] < combinedBorders && combinedBorders != 0) {
                    float borderScaleRatio = rect.size[i] / combinedBorders;
                    border[i] *= borderScaleRatio;
                    border[i + 2] *= borderScaleRatio;
                }
            }

            return border;
        }
    }
}
