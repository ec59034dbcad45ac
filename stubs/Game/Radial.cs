// Stand-in for the game's radial menu (namespace Valheim.UI): not the game, only what the plug-in calls plus the host's members.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valheim.UI
{
    // What a wheel (or one of its elements) shows, and how it sets the wheel up.
    public interface IRadialConfig
    {
        string LocalizedName { get; }
        Sprite Sprite { get; }
        void InitRadialConfig(RadialBase radial);
    }

    // The wheel. Each frame while open: close on GetClose; else on GetConfirm or GetReleaseToUse the
    // hovered element interacts (closing when it says so), or the wheel closes when nothing is hovered.
    public class RadialBase : MonoBehaviour
    {
        public bool Active { get; private set; }
        public bool CanOpen { get; set; } = true;

        public Func<bool> GetReleaseToUse;
        public Func<bool> GetConfirm;
        public Func<bool> GetBack;
        public Func<bool> GetClose;
        public Func<bool> GetThrow;
        public Func<bool> GetOpenThrowMenu;
        public Func<bool> GetFlick;
        public Func<bool> GetDoubleTap;
        public Action<float> OnInteractionDelay;
        public bool ShouldAnimateIn;
        // The pointer: the index of the element it is on, or -1 (set by RadialConfigHelper.SetXYControls).
        public Func<int> GetPointedIndex;

        // STAND-IN ONLY (read by the host): the elements of the open wheel.
        public List<RadialMenuElement> Elements = new List<RadialMenuElement>();

        private IRadialConfig m_config;
        private RadialMenuElement m_hovered;

        public void Open(IRadialConfig config, IRadialConfig backConfig = null)
        {
            if (!CanOpen || config == null)
            {
                return;
            }

            m_config = config;
            Active = true;
            config.InitRadialConfig(this);
        }

        public void ConstructRadial(List<RadialMenuElement> elements)
        {
            Elements = new List<RadialMenuElement>(elements);
            foreach (RadialMenuElement element in Elements)
            {
                if (element != null)
                {
                    element.transform.SetParent(transform, false);
                }
            }
        }

        public void Close()
        {
            Active = false;
            m_config = null;
            m_hovered = null;
            DestroyElements();
        }

        private void ResetAllVariables()
        {
            GetReleaseToUse = null;
            GetConfirm = null;
            GetBack = null;
            GetClose = null;
            GetThrow = null;
            GetOpenThrowMenu = null;
            GetFlick = null;
            GetDoubleTap = null;
            OnInteractionDelay = null;
            GetPointedIndex = null;
            ShouldAnimateIn = false;
            m_hovered = null;
            DestroyElements();
        }

        private void DestroyElements()
        {
            foreach (RadialMenuElement element in Elements)
            {
                if (element != null)
                {
                    UnityEngine.Object.Destroy(element.gameObject);
                }
            }

            Elements.Clear();
        }

        private void Update()
        {
            if (!Active)
            {
                return;
            }

            int index = GetPointedIndex != null ? GetPointedIndex() : -1;
            m_hovered = index >= 0 && index < Elements.Count ? Elements[index] : null;

            if (GetClose != null && GetClose())
            {
                Close();
                return;
            }

            if ((GetConfirm != null && GetConfirm()) || (GetReleaseToUse != null && GetReleaseToUse()))
            {
                RadialMenuElement element = m_hovered;
                if (element == null)
                {
                    Close();
                    return;
                }

                element.Interact?.Invoke();
                if (element.CloseOnInteract == null || element.CloseOnInteract())
                {
                    Close();
                }
            }
        }
    }

    // One entry of the wheel.
    public class RadialMenuElement : MonoBehaviour
    {
        public string Name { get; set; } = "";
        public Sprite Sprite { get; set; }
        public string SubTitle { get; protected set; } = "";
        public Func<bool> Interact;
        public Func<bool> CloseOnInteract;
    }

    // An entry that shows a config's name and icon.
    public class GroupElement : RadialMenuElement
    {
        public void Init(IRadialConfig config, IRadialConfig backConfig, RadialBase radial)
        {
            Name = config.LocalizedName;
            Sprite = config.Sprite;
        }
    }

    public static class RadialConfigHelper
    {
        private static int s_pointed = -1;

        // Lets the pointer choose the hovered element.
        public static void SetXYControls(RadialBase radial)
        {
            radial.GetPointedIndex = () => s_pointed;
        }

        // STAND-IN ONLY: the host points at element index (or -1 for none).
        public static void Point(int index)
        {
            s_pointed = index;
        }
    }

    // The game's radial assets; the host sets the element prefab.
    public class RadialData
    {
        public static RadialData SO = new RadialData();

        public GroupElement GroupElement;
    }
}
