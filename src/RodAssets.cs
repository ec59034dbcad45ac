/*
 * Builds the rod's meshes, materials and icon in code at runtime and keeps them in static
 * properties for other code to read. BuildIcon can run by itself. Build records the length,
 * creates the shaft and sphere meshes, and then creates the shaft material (a donor clone with a
 * rendered texture as albedo) and the tip material. The texture and icon renderers fill row-major
 * Color arrays using shared helpers: a fractional part, an integer hash, tileable value noise and
 * a modulo wrap. CreateSprite and CreateTexture turn those arrays into Unity textures, and the
 * material helpers change only the properties a shader actually has.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValSeeker
{
    // The rod's parts: a tapering shaft with a sphere end-cap at the tip, and the icon. All
    // geometry and textures are generated at startup - no art assets are shipped. The shaft
    // material is cloned from a donor material of the game and gets this file's
    // woven-shaft texture as albedo.
    internal static class RodAssets
    {
        /// <summary>
        /// The shaft tapers from this radius at local y = 0 to 0.75 of it (0.0135) at the top.
        /// </summary>
        public const float ShaftRadius = 0.018f;   // butt cross-section; the roundness reference
        public const float TipRadius = 0.048f;     // the glowing sphere end-cap

        /// <summary>
        /// These static properties hold null until Build assigns them. Icon holds null until
        /// BuildIcon runs.
        /// </summary>
        public static Mesh ShaftMesh { get; private set; }
        public static Mesh TipMesh { get; private set; }
        public static Material ShaftMaterial { get; private set; }
        public static Material TipMaterial { get; private set; }
        public static Sprite Icon { get; private set; }
        /// <summary>
        /// Build copies this from its argument, so it reads zero before Build runs.
        /// </summary>
        public static float Length { get; private set; }  // rod length in metres

        // Runs even on dedicated servers: the prefab registration needs an icon.
        public static void BuildIcon()
        {
            // Renders 128x128 pixels and wraps them in a clamped, unmipped sprite with a centred
            // pivot at 100 pixels per unit.
            Icon = CreateSprite("valseeker_icon", 128, RenderIcon(128));
        }

        /// <summary>
        /// Either donor may be null. With no wood donor, CreateMaterial falls back to a shader
        /// looked up by name and can return null, and the SetFloat calls below tolerate that.
        /// </summary>
        public static void Build(Material woodDonor, Material glowDonor, float length)
        {
            Length = length;
            // With 24 segments and 6 taper steps, the mesh has 25 * 7 + 2 = 177 vertices.
            ShaftMesh = CreateShaft(length, 24);
            // A 20 by 14 grid gives 21 * 15 = 315 vertices and 20 * 14 * 2 = 560 triangles.
            TipMesh = CreateSphere(TipRadius, 20, 14);

            // Start from the game's wooden-shaft material so the rod shares its shading,
            // then overlay this file's own texture as albedo.
            ShaftMaterial = CreateMaterial("valseeker_shaft", woodDonor, CreateTexture("valseeker_wood", 256, RenderShaftTexture(256)));
            // SetFloat skips properties that the cloned shader lacks, so on a donor without them
            // these calls do nothing.
            SetFloat(ShaftMaterial, "_Metallic", 0f);
            SetFloat(ShaftMaterial, "_Glossiness", 0.2f);

            // Glow donor when there is one; otherwise a plain clone of the wood material
            // with emission enabled.
            TipMaterial = glowDonor != null ? new Material(glowDonor) : CreateMaterial("valseeker_tip", woodDonor, null);
            // This is null only when there is no donor of either kind and CreateMaterial found no
            // shader.
            if (TipMaterial != null)
            {
                TipMaterial.name = "valseeker_tip";
                TipMaterial.EnableKeyword("_EMISSION");
            }
        }

        // The spear-like body: radius runs linearly from ShaftRadius at the butt to 0.75 of it
        // at the tip. Normals point radially (not along the ring average), keeping the
        // straight taper smooth-shaded.
        private static Mesh CreateShaft(float length, int segments)
        {
            // The shaft is split into 6 height steps, so vertex rings sit at 0, 1/6, ..., 6/6 of
            // the length.
            const int tapers = 6;
            // Each ring has one extra vertex that repeats the seam at angle 2*pi with u = 1, so
            // the texture does not run backwards across the last segment.
            int ring = segments + 1;
            int sideVerts = ring * (tapers + 1);
            // The two extra vertices are the base and top cap centres. They come after every side
            // ring.
            int total = sideVerts + 2; // plus two cap centres
            var vertices = new Vector3[total];
            var normals = new Vector3[total];
            var uvs = new Vector2[total];

            for (int r = 0; r <= tapers; r++)
            {
                float frac = r / (float)tapers;
                // For example, at r = 3 frac is 0.5, so radius = 0.018 * 0.875 = 0.01575.
                float radius = Mathf.Lerp(ShaftRadius, ShaftRadius * 0.75f, frac);
                for (int s = 0; s <= segments; s++)
                {
                    float u = s / (float)segments;
                    float angle = 2f * Mathf.PI * u;
                    var direction = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                    // Vertices are stored ring by ring: ring r starts at index r * (segments + 1).
                    int i = r * ring + s;
                    // The shaft stands on the local origin and runs up +Y to the given length.
                    vertices[i] = direction * radius + Vector3.up * (frac * length);
                    normals[i] = direction;
                    uvs[i] = new Vector2(u, frac); // v runs along the shaft
                }
            }

            int baseCenter = sideVerts;
            int tipCenter = sideVerts + 1;
            // The cap centres get axial normals, while the rim vertices they share keep radial
            // normals, so the flat ends shade like the sides near their edge.
            vertices[baseCenter] = Vector3.zero;
            normals[baseCenter] = Vector3.down;
            uvs[baseCenter] = new Vector2(0.5f, 0f);
            vertices[tipCenter] = Vector3.up * length;
            normals[tipCenter] = Vector3.up;
            uvs[tipCenter] = new Vector2(0.5f, 1f);

            // The capacity covers two triangles per side quad plus one triangle per segment at
            // each end, which is segments * 6 indices for both caps.
            var triangles = new List<int>(segments * tapers * 6 + segments * 6);
            for (int taper = 0; taper < tapers; taper++)
            {
                for (int s = 0; s < segments; s++)
                {
                    // i is a quad's lower-left vertex and a is the vertex directly above it in the
                    // next ring. Both triangles list their corners in the same rotational order.
                    int i = taper * ring + s;
                    int a = i + ring;
                    triangles.Add(i); triangles.Add(a); triangles.Add(i + 1);
                    triangles.Add(i + 1); triangles.Add(a); triangles.Add(a + 1);
                }
            }
            for (int s = 0; s < segments; s++) // caps close both ends
            {
                // The base fan uses ring 0's vertices s and s+1 in order.
                triangles.Add(baseCenter); triangles.Add(s); triangles.Add(s + 1);
                // Index into the top ring, tapers * ring + s.
                int i = tapers * ring + s;
                // The top fan lists its pair in the opposite order to the base fan, which mirrors
                // the winding for the opposite end.
                triangles.Add(tipCenter); triangles.Add(i + 1); triangles.Add(i);
            }

            var mesh = new Mesh();
            mesh.name = "valseeker_shaft";
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = uvs;
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateBounds();
            // RecalculateTangents needs normals and UVs, so it runs after both are assigned.
            mesh.RecalculateTangents();
            return mesh;
        }

        private static Mesh CreateSphere(float radius, int longitude, int latitude)
        {
            // As on the shaft, a duplicated seam column lets u reach 1 without wrapping back.
            int ring = longitude + 1;
            int vertexCount = ring * (latitude + 1);
            var vertices = new Vector3[vertexCount];
            var normals = new Vector3[vertexCount];
            var uvs = new Vector2[vertexCount];

            for (int la = 0; la <= latitude; la++)
            {
                float v = la / (float)latitude;
                // At the bottom and top rows cosPhi is 0, so each of those rings collapses to a
                // single point while keeping per-vertex u values.
                float phi = Mathf.PI * (v - 0.5f); // -pi/2 (bottom) .. +pi/2 (top)
                float cosPhi = Mathf.Cos(phi);
                float sinPhi = Mathf.Sin(phi);
                for (int lo = 0; lo <= longitude; lo++)
                {
                    float u = lo / (float)longitude;
                    float theta = 2f * Mathf.PI * u;
                    // This is a unit vector. It serves directly as the normal and, scaled by
                    // radius, as the position of a sphere centred on the origin.
                    var direction = new Vector3(Mathf.Cos(theta) * cosPhi, sinPhi, Mathf.Sin(theta) * cosPhi);
                    int i = la * ring + lo;
                    vertices[i] = direction * radius;
                    normals[i] = direction;
                    uvs[i] = new Vector2(u, v);
                }
            }

            // Two triangles per grid cell, with the same corner layout as the shaft's side quads.
            var triangles = new int[longitude * latitude * 6];
            int t = 0;
            for (int la = 0; la < latitude; la++)
            {
                for (int lo = 0; lo < longitude; lo++)
                {
                    int i = la * ring + lo;
                    int a = i + ring;
                    triangles[t++] = i; triangles[t++] = a; triangles[t++] = i + 1;
                    triangles[t++] = i + 1; triangles[t++] = a; triangles[t++] = a + 1;
                }
            }

            var mesh = new Mesh();
            mesh.name = "valseeker_tip";
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = uvs;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            mesh.RecalculateTangents();
            return mesh;
        }

        // ----- textures -----

        internal static Color[] RenderShaftTexture(int size)
        {
            // Periodic noise lattices make horizontal and vertical edges identical, so the
            // Repeat-wrapped texture has no seams no matter how the mesh UVs run.
            var pixels = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                // v and u sample pixel centres. For example, with size 256, row 0 maps to v = 0.5
                // / 256, about 0.002.
                float v = (y + 0.5f) / size;
                for (int x = 0; x < size; x++)
                {
                    float u = (x + 0.5f) / size;
                    Color color;
                    // With size 256, the leather band covers rows 0 to 55, since row 56 gives v =
                    // 56.5 / 256, about 0.2207.
                    if (v < 0.22f) // leather grip wrap
                    {
                        // As u goes from 0 to 1 the argument rises by exactly 1, so the diagonal
                        // stripes meet themselves across the horizontal wrap.
                        float fiber = Frac(v * 40f + u);
                        // This is the distance to the nearest stripe boundary, from 0 at a
                        // boundary to 0.5 midway between boundaries.
                        float groove = Mathf.Min(fiber, 1f - fiber);
                        // The noise periods equal the coordinate multipliers (12 and 80), so the
                        // noise repeats exactly once over u and v from 0 to 1.
                        color = Leather * (0.75f + 0.35f * TileNoise(u * 12f, v * 80f, 12, 80));
                        // Near a stripe boundary the colour darkens. For example, groove = 0.06
                        // gives a factor of Lerp(0.55, 1, 0.5) = 0.775.
                        color *= Mathf.Lerp(0.55f, 1f, Mathf.Clamp01(groove / 0.12f));
                    }
                    else if (v > 0.9f && v < 0.96f) // bronze ferrule band
                    {
                        // The distance to the nearer band edge peaks at 0.03 in the band's middle.
                        // Full Bronze is reached once it exceeds 0.012.
                        float edge = Mathf.Min(v - 0.9f, 0.96f - v);
                        color = Color.Lerp(BronzeDark, Bronze, Mathf.Clamp01(edge / 0.012f));
                        color *= 0.88f + 0.24f * TileNoise(u * 16f, v * 64f, 16, 64);
                    }
                    else // wood, with grain streaks and light banding
                    {
                        float streak = TileNoise(u * 6f, v * 48f, 6, 48);
                        float fine = TileNoise(u * 24f, v * 160f, 24, 160);
                        // Both noise terms lie in [0, 1], so the blend factor stays in [0.25, 1.0]
                        // and the wood never reaches pure WoodDark.
                        color = Color.Lerp(WoodDark, WoodLight, Mathf.Clamp01(0.25f + 0.55f * streak + 0.2f * fine));
                        // This applies only for v from 0.22 up to 0.25, which at size 256 is rows
                        // 56 to 63.
                        if (v < 0.25f) color *= 0.7f; // darker collar just past the wrap
                    }
                    // Multiplying a Color by a float also scales its alpha, so alpha is reset to
                    // opaque here.
                    color.a = 1f;
                    pixels[y * size + x] = color;
                }
            }
            return pixels;
        }

        internal static Color[] RenderIcon(int size)
        {
            // Rod silhouette with 3x3 supersampling: a tapered shaft with leather grip and
            // bronze band, crowned by the glowing tip.
            var grip = new Vector2(0.2f, 0.14f);
            // Coordinates are fractions of the texture. Unity's pixel rows start at the bottom, so
            // the rod runs from lower left to upper right.
            var tip = new Vector2(0.72f, 0.74f);
            Vector2 axis = (tip - grip).normalized;
            // The half-width is a fraction of the icon size, about 3.6 pixels at size 128.
            const float shaftHalf = 0.028f;
            const float tipRadius = 0.085f;
            var outline = new Color(0.03f, 0.03f, 0.04f);

            var pixels = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float r = 0f, g = 0f, b = 0f, total = 0f;
                    for (int j = 0; j < 3; j++)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // The nine subsamples sit at 1/6, 1/2 and 5/6 of each pixel along both
                            // axes.
                            var p = new Vector2((x + (i + 0.5f) / 3f) / size, (y + (j + 0.5f) / 3f) / size);
                            Color c = IconSample(p, grip, tip, axis, shaftHalf, tipRadius, IdleGlow, outline);
                            r += c.r * c.a;
                            g += c.g * c.a;
                            b += c.b * c.a;
                            total += c.a;
                        }
                    }
                    // The colour is averaged with alpha weights so transparent subsamples do not
                    // darken edges, and alpha is the coverage. For example, 3 opaque samples out
                    // of 9 give alpha 1/3 at full colour.
                    pixels[y * size + x] = total > 0.0001f
                        ? new Color(r / total, g / total, b / total, total / 9f)
                        : new Color(0f, 0f, 0f, 0f);
                }
            }
            return pixels;
        }

        // One icon sample; returns premultiplied-alpha-free coverage color (r,g,b,alpha).
        private static Color IconSample(Vector2 p, Vector2 grip, Vector2 tip, Vector2 axis,
            float shaftHalf, float tipRadius, Color glow, Color outline)
        {
            // along is the distance from the grip measured along the rod axis. across is the
            // signed distance from the axis, measured on its left-hand perpendicular.
            float along = Vector2.Dot(p - grip, axis);
            float across = Vector2.Dot(p - grip, new Vector2(-axis.y, axis.x));
            // The shaft ends 0.6 tip radii before the tip centre, inside the orb. Here that gives
            // about 0.794 - 0.051 = 0.743.
            float length = Vector2.Distance(grip, tip) - tipRadius * 0.6f;
            float t = along / length;
            // The half-width narrows to 0.75 of shaftHalf at t = 1, the same ratio the mesh taper
            // uses.
            float halfH = shaftHalf * (1f - 0.25f * Mathf.Clamp01(t));
            float shaftClip = Mathf.Max(-along, along - length);
            // This is a signed distance to the tapered bar: negative inside it, and positive past
            // either end or beyond the half-width.
            float shaftSd = Mathf.Max(Mathf.Abs(across) - halfH, shaftClip);
            float tipSd = Vector2.Distance(p, tip) - tipRadius;

            // The tip is tested first, so it is drawn over the shaft where the two overlap.
            if (tipSd <= 0f) // glowing tip: bright core, then glow, then outline
            {
                // e is 1 at the tip centre and 0 at its rim. Above e = 0.45 it blends toward
                // white, and below e = 0.12 toward the outline.
                var e = 1f + tipSd / tipRadius;
                Color c = Color.Lerp(glow * 0.9f, Color.white, Mathf.Clamp01((e - 0.45f) / 0.55f));
                c = Color.Lerp(c, outline, Mathf.Clamp01((0.12f - e) / 0.12f) * 0.9f);
                c.a = 1f;
                return c;
            }
            if (shaftSd <= 0f)
            {
                Color c;
                // These t thresholds roughly match the grip and ferrule bands of the shaft
                // texture.
                if (t < 0.22f) c = Leather * (0.8f + 0.3f * Frac(t * 30f)); // fiber bands
                else if (t > 0.86f) c = Bronze;                             // bronze band
                else c = Color.Lerp(WoodDark, WoodLight, 0.35f + 0.5f * TileNoise(t * 30f, across * 200f, 30, 200));
                float u = Mathf.Clamp01(Mathf.Abs(across) / shaftHalf); // rounded cross-section
                // The shading factor is 1.15 on the axis and 0.6 at u = 1, which suggests a round
                // shaft.
                c *= 1.15f - 0.55f * u * u;
                c = Color.Lerp(c, outline, Mathf.Clamp01((u - 0.85f) / 0.15f) * 0.85f);
                c.a = 1f;
                return c;
            }
            // a is 1 at the tip rim and falls to 0 at 1.4 tip radii outside it. For example,
            // halfway out a = 0.5, which gives alpha 0.175.
            float a = Mathf.Clamp01(1f - tipSd / (tipRadius * 1.4f)); // outer glow falloff
            return a <= 0f ? new Color(0f, 0f, 0f, 0f) : new Color(glow.r, glow.g, glow.b, a * a * 0.7f);
        }

        // A shaded, outlined orb with a soft glow beyond its rim.
        internal static Color[] RenderOrb(int size, Color color)
        {
            // For example, at size 64 the orb radius is about 21.8 pixels.
            float radius = size * 0.34f;
            float center = size * 0.5f;
            var rim = color * 0.35f;
            var outline = new Color(0.03f, 0.03f, 0.04f);
            Vector3 light = new Vector3(-0.4f, 0.55f, -0.73f).normalized;

            var pixels = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float r = 0f, g = 0f, b = 0f, total = 0f;
                    for (int j = 0; j < 3; j++)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // The offset is divided by the radius, so a distance of 1 is exactly
                            // the rim.
                            var xy = new Vector2((x + (i + 0.5f) / 3f - center) / radius, (y + (j + 0.5f) / 3f - center) / radius);
                            float distance = xy.magnitude;
                            Color c;
                            if (distance <= 1f)
                            {
                                // This is the depth of a unit sphere at that point, so the 3D
                                // normal has length 1 before the Dot with the light.
                                float z = Mathf.Sqrt(1f - distance * distance); // -z faces the viewer
                                float lit = Mathf.Clamp01(Vector3.Dot(new Vector3(xy.x, xy.y, -z), light));
                                c = Color.Lerp(rim, color, 0.3f + 0.7f * lit);
                                // The glint is centred at (-0.35, 0.4) in radius units and has a
                                // radius of 0.35. Because rows run upward, it sits at the upper
                                // left.
                                float spec = Mathf.Clamp01(1f - new Vector2(xy.x + 0.35f, xy.y - 0.4f).magnitude / 0.35f); // light glint
                                c = Color.Lerp(c, Color.white, spec * spec * 0.7f);
                                c = Color.Lerp(c, outline, Mathf.Clamp01((distance - 0.84f) / 0.16f) * 0.9f); // rim outline
                                c.a = 1f;
                            }
                            else
                            {
                                // The halo fades out by 1.4 radii, and squaring the falloff
                                // softens its outer edge.
                                float a = Mathf.Clamp01(1f - (distance - 1f) / 0.4f);
                                c = new Color(color.r, color.g, color.b, a * a * 0.5f);
                            }
                            r += c.r * c.a;
                            g += c.g * c.a;
                            b += c.b * c.a;
                            total += c.a;
                        }
                    }
                    pixels[y * size + x] = total > 0.0001f
                        ? new Color(r / total, g / total, b / total, total / 9f)
                        : new Color(0f, 0f, 0f, 0f);
                }
            }
            return pixels;
        }

        // ----- textures: helpers -----

        private static float Frac(float value)
        {
            return value - Mathf.Floor(value);
        }

        private static float Hash(int x, int y, int seed)
        {
            // The multiplications are meant to overflow and wrap, so overflow checking is turned
            // off.
            unchecked
            {
                int n = x * 374761393 + y * 668265263 + seed * 1274126177;
                n = (n ^ (int)((uint)n >> 13)) * 1274126177;
                // Masking keeps the low 24 bits, and dividing by 2^24 - 1 maps the hash into [0,
                // 1].
                return ((n ^ (int)((uint)n >> 16)) & 0xFFFFFF) / 16777215f;
            }
        }

        // Smooth value noise over a lattice that wraps every periodX x periodY cells.
        private static float TileNoise(float x, float y, int periodX, int periodY)
        {
            // FloorToInt keeps negative coordinates in the right cell. For example, -0.3 gives
            // cell -1 with fraction 0.7.
            int ix = Mathf.FloorToInt(x);
            int iy = Mathf.FloorToInt(y);
            float fx = x - ix;
            float fy = y - iy;
            // The smoothstep curve 3f^2 - 2f^3 has zero slope at the cell edges, so neighbouring
            // cells join without creases.
            fx = fx * fx * (3f - 2f * fx);
            fy = fy * fy * (3f - 2f * fy);
            // Wrapping the lattice indices makes the noise periodic. For example, with periodX =
            // 12, x = 11.5 blends cells 11 and 0, so x = 12 matches x = 0.
            int x0 = Wrap(ix, periodX), x1 = Wrap(ix + 1, periodX);
            int y0 = Wrap(iy, periodY), y1 = Wrap(iy + 1, periodY);
            float a = Mathf.Lerp(Hash(x0, y0, 7), Hash(x1, y0, 7), fx);
            float b = Mathf.Lerp(Hash(x0, y1, 7), Hash(x1, y1, 7), fx);
            return Mathf.Lerp(a, b, fy);
        }

        private static int Wrap(int value, int period)
        {
            // C#'s % keeps the sign of the dividend, so -1 % 12 is -1 and gets shifted to 11.
            int m = value % period;
            return m < 0 ? m + period : m;
        }

        internal static Sprite CreateSprite(string name, int size, Color[] pixels)
        {
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.name = name;
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            texture.SetPixels(pixels);
            // Passing true for the second argument drops the CPU-side copy, so the texture's
            // pixels cannot be written again afterwards.
            texture.Apply(false, true);
            var sprite = Sprite.Create(texture, new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = name;
            return sprite;
        }

        private static Texture2D CreateTexture(string name, int size, Color[] pixels)
        {
            // Mipmaps plus trilinear and anisotropic filtering suit a texture that is repeated
            // along a thin, angled shaft.
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, true);
            texture.name = name;
            texture.wrapMode = TextureWrapMode.Repeat;
            texture.filterMode = FilterMode.Trilinear;
            texture.anisoLevel = 4;
            texture.SetPixels(pixels);
            // Mip levels are generated from the uploaded pixels before the texture is made
            // non-readable.
            texture.Apply(true, true);
            return texture;
        }

        // Clone of 'donor' (a game material) with a new albedo, or a fresh material
        // built from a shader found by name when there is no donor.
        internal static Material CreateMaterial(string name, Material donor, Texture2D albedo)
        {
            Material material;
            if (donor != null)
            {
                material = new Material(donor);
            }
            else
            {
                var shader = Shader.Find("Standard") ?? Shader.Find("Legacy Shaders/Diffuse");
                // Without a donor or a shader there is no material, so this logs a warning and
                // returns null for the caller to handle.
                if (shader == null) { SeekerPlugin.Log.LogWarning($"No usable shader found for '{name}'."); return null; }
                material = new Material(shader);
            }

            material.name = name;
            if (albedo != null && material.HasProperty("_MainTex"))
            {
                material.SetTexture("_MainTex", albedo);
                material.SetTextureScale("_MainTex", Vector2.one);
                material.SetTextureOffset("_MainTex", Vector2.zero);
            }
            // A white tint keeps the donor's colour from tinting the new albedo.
            SetColor(material, "_Color", Color.white);
            // The donor's normal, gloss and emission maps were authored for its own texture, so
            // they are cleared and their keywords disabled below.
            ClearTexture(material, "_BumpMap");
            ClearTexture(material, "_MetallicGlossMap");
            ClearTexture(material, "_EmissionMap");
            SetColor(material, "_EmissionColor", Color.black);
            material.DisableKeyword("_NORMALMAP");
            material.DisableKeyword("_METALLICGLOSSMAP");
            material.DisableKeyword("_EMISSION");
            return material;
        }

        internal static void SetColor(Material material, string property, Color value)
        {
            if (material != null && material.HasProperty(property)) material.SetColor(property, value);
        }

        internal static void SetFloat(Material material, string property, float value)
        {
            if (material != null && material.HasProperty(property)) material.SetFloat(property, value);
        }

        private static void ClearTexture(Material material, string property)
        {
            // This has no null check, so material must be non-null. CreateMaterial calls it only
            // after assigning one.
            if (material.HasProperty(property)) material.SetTexture(property, null);
        }

        private static readonly Color WoodDark = new Color(0.30f, 0.20f, 0.11f);
        private static readonly Color WoodLight = new Color(0.64f, 0.48f, 0.30f);
        private static readonly Color Leather = new Color(0.24f, 0.15f, 0.09f);
        private static readonly Color Bronze = new Color(0.74f, 0.52f, 0.25f);
        private static readonly Color BronzeDark = new Color(0.36f, 0.23f, 0.10f);
        /// <summary>
        /// IdleGlow is the glow colour RenderIcon passes to IconSample for the tip and its halo.
        /// </summary>
        public static readonly Color IdleGlow = new Color(1f, 0.80f, 0.42f);
    }
}
