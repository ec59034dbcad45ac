// Stand-in for the game's input and UI classes (ZInput, Hud, MessageHud, Minimap, Localization, the input-holding UIs, a TMPro text): not the game, only what the plug-in calls plus the host's members.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Valheim.UI;

// The game's buttons and keys. The host presses and releases between frames; a press is "down"
// on the first frame that runs after it.
public static class ZInput
{
    // Held buttons and keys, each with the frame its press counts as down.
    private static readonly Dictionary<string, int> s_buttons = new Dictionary<string, int>();
    private static readonly Dictionary<KeyCode, int> s_keys = new Dictionary<KeyCode, int>();
    private static bool s_gamepad;

    public static bool GetButton(string name) => s_buttons.ContainsKey(name);

    public static bool GetButtonDown(string name) => s_buttons.TryGetValue(name, out int frame) && frame == Time.frameCount;

    public static bool GetKeyDown(KeyCode key, bool logWarning = true) => s_keys.TryGetValue(key, out int frame) && frame == Time.frameCount;

    public static bool IsGamepadActive() => s_gamepad;

    // STAND-IN ONLY: the host presses or releases a button (a press while held changes nothing).
    public static void SetButton(string name, bool pressed)
    {
        if (!pressed)
        {
            s_buttons.Remove(name);
        }
        else if (!s_buttons.ContainsKey(name))
        {
            s_buttons[name] = Time.frameCount + 1;
        }
    }

    // STAND-IN ONLY: the host presses or releases a key.
    public static void SetKey(KeyCode key, bool pressed)
    {
        if (!pressed)
        {
            s_keys.Remove(key);
        }
        else if (!s_keys.ContainsKey(key))
        {
            s_keys[key] = Time.frameCount + 1;
        }
    }

    // STAND-IN ONLY: the host switches between gamepad and mouse.
    public static void SetGamepadActive(bool active) => s_gamepad = active;

    // STAND-IN ONLY: everything released, mouse active.
    public static void Reset()
    {
        s_buttons.Clear();
        s_keys.Clear();
        s_gamepad = false;
    }
}

// UIs that hold the input while shown; the host sets each flag (STAND-IN ONLY: s_visible).
public static class InventoryGui
{
    public static bool s_visible;
    public static bool IsVisible() => s_visible;
}

public static class Menu
{
    public static bool s_visible;
    public static bool IsVisible() => s_visible;
}

public static class Console
{
    public static bool s_visible;
    public static bool IsVisible() => s_visible;
}

public static class TextInput
{
    public static bool s_visible;
    public static bool IsVisible() => s_visible;
}

public static class StoreGui
{
    public static bool s_visible;
    public static bool IsVisible() => s_visible;
}

public class Chat : MonoBehaviour
{
    public static Chat instance;

    // STAND-IN ONLY: whether the chat's input field has the focus.
    public bool m_hasFocus;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    public bool HasFocus() => m_hasFocus;
}

public class Minimap : MonoBehaviour
{
    public static Minimap instance;

    // STAND-IN ONLY: whether the large map is open.
    public static bool s_open;

    private readonly List<Vector3> m_exploredCenters = new List<Vector3>();
    private readonly List<float> m_exploredRadii = new List<float>();

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    public static bool IsOpen() => s_open;

    // Reveals a circle of the map (horizontal distance).
    public void Explore(Vector3 p, float radius)
    {
        m_exploredCenters.Add(p);
        m_exploredRadii.Add(radius);
    }

    private bool IsExplored(Vector3 worldPos)
    {
        for (int i = 0; i < m_exploredCenters.Count; i++)
        {
            float dx = worldPos.x - m_exploredCenters[i].x;
            float dz = worldPos.z - m_exploredCenters[i].z;
            if (dx * dx + dz * dz <= m_exploredRadii[i] * m_exploredRadii[i])
            {
                return true;
            }
        }

        return false;
    }
}

public class Hud : MonoBehaviour
{
    public static Hud instance;

    // STAND-IN ONLY: whether the build menu's piece selection is shown.
    public static bool s_pieceSelectionVisible;

    public TMPro.TextMeshProUGUI m_hoverName;
    public RadialBase m_radialMenu;
    // STAND-IN ONLY: the text of what the crosshair hovers over.
    public string m_hoverText = "";

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    private void Update()
    {
        UpdateCrosshair(Player.m_localPlayer, 0f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCrosshair(Player player, float bowDrawPercentage)
    {
        if (m_hoverName != null)
        {
            m_hoverName.text = m_hoverText;
        }
    }

    public static bool InRadial() => instance != null && instance.m_radialMenu != null && instance.m_radialMenu.Active;

    public static bool IsPieceSelectionVisible() => s_pieceSelectionVisible;
}

public class MessageHud : MonoBehaviour
{
    public static MessageHud instance;

    public enum MessageType
    {
        TopLeft = 1,
        Center = 2
    }

    // STAND-IN ONLY: one message as shown.
    public struct Shown
    {
        public MessageType m_type;
        public string m_text;
        public override string ToString() => m_type + ": " + m_text;
    }

    // STAND-IN ONLY: every message shown, in order (the host reads and may clear it).
    public List<Shown> m_shown = new List<Shown>();

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        m_shown.Add(new Shown { m_type = type, m_text = Localization.instance.Localize(text) });
    }
}

// Words per language; "$token" in a text becomes the selected language's word, else the English one.
public class Localization
{
    private static Localization s_instance;
    private static readonly Regex s_token = new Regex(@"\$([A-Za-z0-9_]+)", RegexOptions.Compiled);

    private readonly Dictionary<string, Dictionary<string, string>> m_words = new Dictionary<string, Dictionary<string, string>>();
    private string m_language = "English";

    // The newest Localization made is the instance; one is made on first use.
    public Localization()
    {
        s_instance = this;
    }

    public static Localization instance
    {
        get => s_instance ?? new Localization();
        set => s_instance = value;
    }

    // The key is given without '$'.
    public void AddWord(string language, string key, string text)
    {
        if (!m_words.TryGetValue(language, out Dictionary<string, string> words))
        {
            words = new Dictionary<string, string>();
            m_words[language] = words;
        }

        words[key] = text;
    }

    public void SetLanguage(string language) => m_language = language;

    public string Localize(string text) => Localize(text, 0);

    // A word may hold tokens of its own (such as $KEY_Attack); they are replaced too, a few levels deep.
    private string Localize(string text, int depth)
    {
        if (string.IsNullOrEmpty(text) || depth > 4)
        {
            return text;
        }

        return s_token.Replace(text, match =>
        {
            string word = Translate(match.Groups[1].Value);
            return word != null ? Localize(word, depth + 1) : match.Value;
        });
    }

    private string Translate(string key)
    {
        if (key == "KEY_Attack")
        {
            return ZInput.IsGamepadActive() ? "[RT]" : "[Mouse 1]";
        }

        if (key == "KEY_Block")
        {
            return ZInput.IsGamepadActive() ? "[LT]" : "[Mouse 2]";
        }

        if (m_words.TryGetValue(m_language, out Dictionary<string, string> words) && words.TryGetValue(key, out string word))
        {
            return word;
        }

        if (m_words.TryGetValue("English", out words) && words.TryGetValue(key, out word))
        {
            return word;
        }

        return null;
    }
}

namespace TMPro
{
    // A text label; only its text is kept.
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
