using UnityEngine;

namespace ValSeeker
{
    // Turns the rod's holding marker towards the find while the local player points the rod, and
    // puts it back to rest otherwise.
    public class SeekerVisual : MonoBehaviour
    {
        private Quaternion m_restRotation;
        private Player m_owner;
        private float m_ownerTimer;

        // How far, in degrees, the rod may turn away from the line the arm hangs along.
        private const float MaxBend = 50f;

        private void Awake()
        {
            m_restRotation = transform.localRotation;
        }

        private void LateUpdate()
        {
            m_ownerTimer -= Time.deltaTime;
            if (m_ownerTimer <= 0f)
            {
                // The owner is looked up at most once a second, since the rod may be attached to a
                // player after Awake.
                m_ownerTimer = 1f;
                m_owner = GetComponentInParent<Player>();
            }

            Vector3 direction;
            if (m_owner == null || m_owner != Player.m_localPlayer ||
                !SeekerRod.AimDirection(transform.position, out direction))
            {
                transform.localRotation = m_restRotation;
                return;
            }

            // The rod turns from the direction the arm hangs in towards the aim, by no more than
            // MaxBend; its local up is the rod's axis.
            Transform arm = transform.parent != null ? transform.parent.parent : null;
            if (arm != null && arm.parent != null)
            {
                // The arm hangs along the line from its parent to the arm. If the two points
                // coincide, the aim is used unbent.
                Vector3 hanging = arm.position - arm.parent.position;
                if (hanging.sqrMagnitude > 0.0001f)
                {
                    direction = Vector3.RotateTowards(hanging.normalized, direction,
                        MaxBend * Mathf.Deg2Rad, 0f);
                }
            }

            // This sets the world rotation, so the rod's up axis lies along the aim whatever the
            // parent's orientation.
            transform.rotation = Quaternion.FromToRotation(Vector3.up, direction);
        }
    }
}
