/*
 * Drives the rod tip's Light, its renderer colours and an optional line beam every frame. Update
 * looks up the owning Player at most once a second. It asks SeekerRod.TipState for colour,
 * intensity and beam only when that owner is the local player, and otherwise keeps idle defaults.
 * Apply then writes those values to the light, the renderer's property block and the beam. The
 * beam and its run-time material are created lazily by CreateBeam and released in OnDestroy.
 */
using UnityEngine;

namespace ValSeeker
{
    // Makes the rod's tip glow in the chosen resource's colour, pulsing with the pings, and shows a
    // short beam toward the find when that is enabled. Driven from the rod's state each frame.
    public class SeekerTip : MonoBehaviour
    {
        /// <summary>
        /// Light intensity is intensity times 2.2; for example the idle 0.25 gives 0.55, with a
        /// range of 3 + 5 × 0.25 = 4.25.
        /// </summary>
        private const float LightScale = 2.2f;
        /// <summary>
        /// Length of the beam from the tip, in world units, along the aim direction.
        /// </summary>
        private const float BeamLength = 1.6f;

        private Light m_light;
        private Renderer m_renderer;
        /// <summary>
        /// A single block is reused each frame; it overrides values per renderer without editing
        /// the shared material.
        /// </summary>
        private MaterialPropertyBlock m_block;
        private LineRenderer m_beam;
        private Material m_beamMaterial;
        private Player m_owner;
        private float m_ownerTimer;
        private bool m_hasEmission;
        private bool m_hasColor;

        private void Awake()
        {
            m_light = GetComponent<Light>();
            m_renderer = GetComponent<Renderer>();
            m_block = new MaterialPropertyBlock();

            Material material = m_renderer != null ? m_renderer.sharedMaterial : null;
            // Both properties are checked once on the shared material, so Apply only sets the ones
            // the shader actually has.
            m_hasEmission = material != null && material.HasProperty("_EmissionColor");
            m_hasColor = material != null && material.HasProperty("_Color");
        }

        // The beam's material is made at run time, so it goes with the tip.
        private void OnDestroy()
        {
            if (m_beamMaterial != null)
            {
                Destroy(m_beamMaterial);
            }
        }

        private void Update()
        {
            m_ownerTimer -= Time.deltaTime;
            if (m_ownerTimer <= 0f)
            {
                // The timer starts at 0, so the first frame looks the owner up at once; after that
                // the lookup repeats every second.
                m_ownerTimer = 1f;
                m_owner = GetComponentInParent<Player>();
            }

            // Idle defaults, kept for any rod the local player does not hold.
            Color color = RodAssets.IdleGlow;
            float intensity = 0.25f;
            Vector3 beamDirection = Vector3.zero;
            bool beam = false;

            // Only the local player's rod follows the rod's state; any other rod stays idle.
            if (m_owner != null && m_owner == Player.m_localPlayer)
            {
                SeekerRod.TipState(out color, out intensity, out beamDirection, out beam);
            }

            Apply(color, intensity, beamDirection, beam);
        }

        private void Apply(Color color, float intensity, Vector3 direction, bool beam)
        {
            if (m_light != null)
            {
                m_light.color = color;
                m_light.intensity = intensity * LightScale;
                m_light.range = 3f + 5f * intensity;
            }

            if (m_renderer != null)
            {
                // Reading the block first keeps any other values already set on it.
                m_renderer.GetPropertyBlock(m_block);
                if (m_hasEmission)
                {
                    // Emission scales by 0.6 + 4 × intensity: a full pulse of 1 gives 4.6 times
                    // the colour, and idle 0.25 gives 1.6.
                    m_block.SetColor("_EmissionColor", color * (0.6f + 4f * intensity));
                }

                if (m_hasColor)
                {
                    // The base colour sits halfway between white and the glow colour.
                    m_block.SetColor("_Color", Color.Lerp(Color.white, color, 0.5f));
                }

                m_renderer.SetPropertyBlock(m_block);
            }

            if (!beam)
            {
                if (m_beam != null)
                {
                    m_beam.enabled = false;
                }

                return;
            }

            // When no shader is found, CreateBeam fails and is tried again on the next frame that
            // wants a beam.
            if (m_beam == null && !CreateBeam())
            {
                return;
            }

            m_beam.enabled = true;
            Vector3 start = transform.position;
            m_beam.SetPosition(0, start);
            // The points are in world space, so the beam follows the aim direction rather than the
            // rod's own rotation.
            m_beam.SetPosition(1, start + direction * BeamLength);

            // The start alpha runs from 0.45 up to 0.95 with intensity, and the end fades to fully
            // transparent.
            Color tint = new Color(color.r, color.g, color.b, 0.45f + 0.5f * intensity);
            m_beam.startColor = tint;
            m_beam.endColor = new Color(color.r, color.g, color.b, 0f);
        }

        // Built once, the first time the beam is shown.
        private bool CreateBeam()
        {
            // The first of these shaders that can be found is used.
            Shader shader = Shader.Find("Sprites/Default") ??
                Shader.Find("Particles/Standard Unlit") ??
                Shader.Find("Legacy Shaders/Particles/Alpha Blended");
            if (shader == null)
            {
                return false;
            }

            GameObject beamObject = new GameObject("valseeker_beam");
            // Parenting the beam to the tip means it is destroyed together with the tip.
            beamObject.transform.SetParent(transform, false);
            m_beam = beamObject.AddComponent<LineRenderer>();
            m_beam.useWorldSpace = true;
            m_beam.positionCount = 2;
            m_beam.startWidth = 0.035f;
            m_beam.endWidth = 0.005f;
            m_beam.numCapVertices = 3;
            m_beam.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            m_beam.receiveShadows = false;
            // The material is kept in m_beamMaterial so that OnDestroy can release it.
            m_beam.material = m_beamMaterial = new Material(shader);
            return true;
        }
    }
}
